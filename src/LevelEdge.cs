/*
 * Colours the pair of level edges with one cloned material and fades it over changeTime when the
 * edge toggles between blocked and passable or reaches the end-level colour. Init must run first,
 * because every other method uses the cloned material.
 */
using UnityEngine;

public class LevelEdge : MonoBehaviour
{
	[SerializeField]
	private Renderer leftEdge;
	[SerializeField]
	private Renderer rightEdge;
	private Material material;

	[SerializeField]
	private Color blockedColor;
	[SerializeField]
	private Color passableColor;
	[SerializeField]
	private float changeTime = 0.125f;
	[SerializeField]
	private Color endLevelColor;

	private bool blocked;

	private float changeTimer;

	private Color nextColor, lastColor;
	private Color currentBlocked, currentPassable;
	
	public void Init()
	{
		material = Instantiate(leftEdge.sharedMaterial);

		leftEdge.sharedMaterial = material;
		rightEdge.sharedMaterial = material;
		// The single-player colours until SetColors picks the run's own.
		currentBlocked = blockedColor;
		currentPassable = passableColor;

		// blocked starts false, so this call always starts a fade to the blocked colour.
		SetBlocked(true);
	}

	public void SetColors(int playerID)
	{
		if (LevelManager.Players > 1 && !LevelManager.allOnOneTrack)
		{
			// Passable is the player colour at a third brightness, so (0.9, 0.3, 0.6) gives (0.3,
			// 0.1, 0.2), with alpha kept.
			currentBlocked = LevelManager.GetMultiplayerColor(playerID);
			currentPassable = currentBlocked;
			currentPassable.r *= 0.3333f;
			currentPassable.g *= 0.3333f;
			currentPassable.b *= 0.3333f;
		}
		else
		{
			currentBlocked = blockedColor;
			currentPassable = passableColor;
		}

		material.color = currentBlocked;
	}

	void Update()
	{
		if (changeTimer > 0f)
		{
			changeTimer -= Time.deltaTime;
			// Color.Lerp clamps its weight, so a timer overshooting below zero still ends on
			// nextColor.
			material.color = Color.Lerp(nextColor, lastColor, changeTimer / changeTime);
		}
	}

	public void SetBlocked(bool block)
	{
		// Repeated requests are ignored, so the fade never restarts.
		if (blocked == block)
			return;

		blocked = block;
		lastColor = material.color;
		nextColor = blocked ? currentBlocked : currentPassable;
		changeTimer = changeTime;
	}

	public void SetEndLevel()
	{
		blocked = false;
		lastColor = material.color;
		nextColor = endLevelColor;
		changeTimer = changeTime;
	}

	public bool IsBlocking()
	{
		// The edge blocks only after the fade to blocked has finished.
		return blocked && changeTimer <= 0f;
	}

	void OnDestroy()
	{
		material.color = Color.white;
		enabled = false;
		// The material cloned in Init goes with the edge.
		Destroy(material);
	}

	public void SetEdgeCollider(bool leftEdge, bool active)
	{
		if (leftEdge)
			this.leftEdge.GetComponent<Collider>().enabled = active;
		else
			rightEdge.GetComponent<Collider>().enabled = active;
	}
}
