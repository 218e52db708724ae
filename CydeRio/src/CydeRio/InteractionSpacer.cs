using UnityEngine;

namespace CydeRio
{
    /// <summary>
    /// Global input gate of the main menu: taps are refused while an animation blocks input and
    /// when they follow the last accepted tap too closely. One press is one interaction: every
    /// check of the accepted press, in its frame, passes.
    /// </summary>
    public static class InteractionSpacer
    {
        private const float MINIMUM_SPACE_IN_SECONDS = 0.25f;

        private static float _lastInteractionTime = float.MinValue;

        private static int _lastInteractionFrame = -1;

        public static bool Block { get; set; }

        /// <summary>
        /// False accepts the tap and starts a new spacing interval.
        /// </summary>
        public static bool IsTooNarrow()
        {
            if (Time.frameCount == _lastInteractionFrame)
            {
                return false;
            }
            float now = Time.realtimeSinceStartup;
            if (Block || now < _lastInteractionTime + MINIMUM_SPACE_IN_SECONDS)
            {
                return true;
            }
            _lastInteractionTime = now;
            _lastInteractionFrame = Time.frameCount;
            return false;
        }
    }
}
