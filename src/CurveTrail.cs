/*
 * Moves the trail sideways by sampling a curve over time, scaled by LineDistance.
 */
using UnityEngine;

public class CurveTrail : EquationTrailBase
{
	[SerializeField]
	private AnimationCurve curve;

	protected override void CalculateEquation()
	{
		pos.x = curve.Evaluate(Time.time * speed) * LineDistance;
	}
}
