using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Animation direction, used by animations and tween effects
	/// </summary>
	
	public enum Direction
	{
		/// <summary>
		/// Forward and Reverse are 1 and -1, so negating one gives the other.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
