using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Condition under which widget game object will be disabled
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Values pair with Direction by sign: -1 with Reverse, 1 with Forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
