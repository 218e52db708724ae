using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// What to do if the game object is disabled when the animation is asked to play.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// DoNothing is 0 and is therefore the default value.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}
