using UnityEngine;

/// <summary>
/// A body the moon can grapple, on layer 12 (touching it kills). It takes a palette colour when laid
/// out; a grapple drains that colour into the moon, and an orbit spins the body at the moon's speed.
/// </summary>
public class CelestialBody : BaseEntity
{
	/// <summary>
	/// Scales every body's spin: 0 freezes them (pause, tutorial), and a dying moon runs it down.
	/// </summary>
	private static float rotationScale = 1f;

	/// <summary>
	/// Place in the laid-out sequence, counted from 0 each run.
	/// </summary>
	[HideInInspector]
	public int index;
	[HideInInspector]
	public bool canBeGrappled = true;
	[HideInInspector]
	public int grappleCount;
	/// <summary>
	/// Spin in radians per second.
	/// </summary>
	[HideInInspector]
	public float rotation;

	/// <summary>
	/// The colour left to take; white once drained.
	/// </summary>
	private Color color = Color.white;
	private Color drainFrom;
	private float drainTimer;

	/// <summary>
	/// Diameter, from the scale.
	/// </summary>
	public float Size { get { return transform.localScale.x; } }

	public static void SetRotationScale(float scale)
	{
		rotationScale = scale;
	}

	protected override void Awake()
	{
		base.Awake();
		gameObject.layer = Layers.Planet;
	}

	public void Init(int index, float size)
	{
		this.index = index;
		transform.localScale = Vector3.one * size;
		canBeGrappled = true;
		grappleCount = 0;
		rotation = 0f;
		drainTimer = 0f;
		color = Colors.GetRandom(true);
		renderer.color = color;
	}

	/// <summary>
	/// Returns the colour left in the body and starts fading it to white over GrappleMoon.DrainTime.
	/// </summary>
	public Color DrainColor()
	{
		drainFrom = color;
		drainTimer = GrappleMoon.DrainTime;
		return color;
	}

	/// <summary>
	/// Stops draining; the body keeps what colour it has left.
	/// </summary>
	public void StopDrain()
	{
		drainTimer = 0f;
	}

	void Update()
	{
		renderer.transform.Rotate(Vector3.forward, rotation * rotationScale * Mathf.Rad2Deg * Time.deltaTime);

		if (drainTimer > 0f)
		{
			drainTimer -= Time.deltaTime;
			color = Color.Lerp(Color.white, drainFrom, Mathf.Max(drainTimer, 0f) / GrappleMoon.DrainTime);
			renderer.color = color;
		}
	}
}
