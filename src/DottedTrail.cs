/*
 * Scrolls the first trail's texture each unpaused frame. Example: after 0.5 s the tiling is 16 and
 * the offset is −16.
 */
using UnityEngine;

public class DottedTrail : TrailManager
{
	private float timer = 0;
	private Vector2 tiling = new Vector2();
	public override void ResetColors() {
		base.ResetColors();
		timer = 0;
	}
	
	protected override void Update()
	{
		if(!Paused) {
			timer += Time.deltaTime;
			tiling.x = timer * 32;
			trails[0].material.mainTextureScale = tiling;
			trails[0].material.mainTextureOffset = -tiling;
		}
	}

}
