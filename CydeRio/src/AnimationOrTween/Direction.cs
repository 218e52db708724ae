using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Direction that the animation should play.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Values are -1, 0 and 1, and Toggle is 0, so it is the default.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
