using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Condition under which widget's game object will be enabled
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// DoNothing is 0, so an unset enable condition does nothing.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}
