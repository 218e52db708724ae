using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Whether to disable the game object after the animation has played forward or in reverse.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Signs match Direction, with 1 for Forward and -1 for Reverse.
		/// </summary>
		DoNotDisable = 0,
		DisableAfterForward = 1,
		DisableAfterReverse = -1,
	}
}
