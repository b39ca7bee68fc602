/*
 * Drives all child TrailRenderers, including inactive ones: their lifetime, positions and colours.
 * Awake records the start positions so Reset can clear the trails and put them back. Colour
 * changes step through the trails one index at a time: SetNewColor moves to the next trail, and
 * SetColorBlend fades it from the colour it had.
 */
using UnityEngine;
using System.Collections;

public class TrailManager : BaseEntity
{
	
	[HideInInspector]
	public TrailRenderer[] trails;
	public static float trailLength = 1000f;
	protected bool Paused { get; private set; }
	protected int trailIndex = 0;
	protected Color trailPreviousColor, trailNextColor;
	private Vector3[] trailInitialPositions;
	public bool canBeColored  = true;
	public bool blendColors  = true;
	
	protected override void Awake()
	{
		base.Awake();
		trailPreviousColor = Color.white;
		trails = GetComponentsInChildren<TrailRenderer>(true);
		trailInitialPositions = new Vector3[trails.Length];
		for(int i = 0; i < trails.Length; ++i) {
			// Each trail gets its own material copy, so colour and texture changes affect only
			// that trail.
			trails[i].material = new Material(trails[i].material);
			trailInitialPositions[i] = trails[i].transform.localPosition;
		}
		
		ResetTrailTime();
	}
	
	public void ResetTrailTime() {
		ResetTrailTime(trailLength);
	}
	
	public void ResetTrailTime(float duration) {
		for (int i = 0; i < trails.Length; ++i) {
			trails[i].time = duration;
		}
	}
	
	protected virtual void Update()
	{
	}

	public void Reset() {
		StartCoroutine(ResetTrailRenderers());
		ResetTrailPositions();
	}

	public void ResetTrailPositions() {
		for (int i = 0; i < trails.Length; ++i) {
			trails[i].transform.localPosition = trailInitialPositions[i];
		}
	}

	/// <summary>
	/// Setting time to −1 for one frame clears the existing segments. Every trail then gets the
	/// first trail's saved time back, and the colours are reset.
	/// </summary>
	protected virtual IEnumerator ResetTrailRenderers() {
		if (trails.Length == 0) { yield break; }
		float savedTime = trails[0].time;
		for (int i = 0; i < trails.Length; ++i) {
			trails[i].time = -1;
		}
		yield return 1;
		for (int i = 0; i < trails.Length; ++i) {
			trails[i].time = savedTime;
		}
		ResetColors();
	}

	public virtual void Pause(bool pause) {
		Paused = pause;
		// While paused, the trail time becomes float.MaxValue, so segments drawn so far do not
		// fade.
		ResetTrailTime(Paused ? float.MaxValue : trailLength);
	}

	public virtual void Grappled(bool grappledOn) {}

	public virtual void ResetColors() {
		if (!canBeColored) return;
		for (int i = 0; i < trails.Length; ++i) {
			SetTrailColor(i, Colors.GetTrailColor(i));
		}
	}
	
	public virtual void SetAllColors(Color c) {
		if (!canBeColored) return;
		for (int i = 0; i < trails.Length; ++i) {
			SetTrailColor(i, c);
		}
	}
	
	public virtual Color GetTrailColor() {
		return trails[trailIndex].material.color;
	}
	
	protected virtual void SetTrailColor(int trailIndex, Color c) {
		if (!canBeColored) return;
		// Nearly transparent colours are replaced with white; for example, an alpha of 0 becomes
		// opaque white, so the trail stays visible.
		if (c.a < 0.1f) {
			c = Color.white;
		}
		trails[trailIndex].material.color = c;
	}
	
	public virtual void SetNewColor(Color c) {
		if (!canBeColored) return;
		++trailIndex;
		// The index wraps around; with two trails it goes 1 → 0.
		if(trailIndex >= trails.Length) trailIndex = 0;
		trailPreviousColor = GetTrailColor();
		trailNextColor = c;
		if (!blendColors) {
			SetTrailColor(trailIndex, c);
		}
	}
	
	public virtual void SetColorBlend(float blend) {
		if (!canBeColored || !blendColors) return;
		// A blend of 0 gives the new colour and 1 the previous one.
		SetTrailColor(trailIndex, Color.Lerp(trailNextColor, trailPreviousColor, blend));
	}
	
	/// <summary>
	/// Crossing with forward gives a direction in the screen plane, at right angles to the kill
	/// normal. Each trail is nudged at random by up to 0.0125 along that direction, and then the
	/// trails are paused.
	/// </summary>
	public void JagTrails(Vector3 killNormal) {
		killNormal = Vector3.Cross(killNormal, Vector3.forward);
		for (int i = 0; i < trails.Length; ++i) {
			trails[i].transform.position += killNormal * Random.Range(-0.0125f, 0.0125f);
		}
		Pause(true);
	}
}
