/*
 * Base for trails whose first renderer's local position is computed each unpaused frame by a
 * subclass; a second renderer mirrors it through the origin. Grappling switches speed between
 * linearSpeed and loopSpeed.
 */
using UnityEngine;

public abstract class EquationTrailBase : TrailManager
{
	public float linearSpeed = 10, loopSpeed = 50;
	protected float speed;
	public float LineDistance = 0.5f;

	protected Vector3 pos;

	protected override void Awake()
	{
		base.Awake();
		speed = linearSpeed;
		pos = Vector3.zero;
	}

	protected abstract void CalculateEquation();

	protected override void Update()
	{
		if(Paused) return;

		CalculateEquation();

		trails[0].transform.localPosition = pos;
		if(trails.Length > 1)
			trails[1].transform.localPosition = -trails[0].transform.localPosition;
	}

	public override void Grappled(bool grappledOn) {
		base.Grappled(grappledOn);
		speed = grappledOn ? loopSpeed : linearSpeed;
	}
}
