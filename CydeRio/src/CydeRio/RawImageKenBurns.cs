/*
 * Slowly pans and zooms a RawImage by animating its uvRect along a path of sub-rectangles of the
 * texture. Initialize must supply the image before EnableTween is called. Enabling builds a path
 * with a random diagonal and starts an endlessly repeating LeanTween value from 0 to 1, whose
 * OnUpdate maps the progress to one segment of the path and eases between that segment's two
 * rectangles. Disabling cancels the tween and restores the full uvRect. KenBurnsCounter is shared
 * by all instances and follows how many are running.
 */
using System.Collections.Generic;
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio {
    public class RawImageKenBurns : MonoBehaviour {
        /// <summary>
        /// Each vector is x, y, width, height in UV space; with ZOOM 0.8 a zoomed rectangle shows
        /// 80 percent of the texture, so CENTER is (0.1, 0.1, 0.8, 0.8).
        /// </summary>
        static Vector4 POSITION_INITIAL      = new Vector4(0.0f, 0.0f, 1.0f, 1.0f);
        static Vector4 POSITION_CENTER       = new Vector4((1.0f - ZOOM) / 2, (1.0f - ZOOM) / 2, ZOOM, ZOOM);
        static Vector4 POSITION_BOTTOM_LEFT  = new Vector4(0.0f, 0.0f, ZOOM, ZOOM);
        static Vector4 POSITION_BOTTOM_RIGHT = new Vector4(1.0f - ZOOM, 0.0f, ZOOM, ZOOM);
        static Vector4 POSITION_TOP_LEFT     = new Vector4(0.0f, 1.0f - ZOOM, ZOOM, ZOOM);
        static Vector4 POSITION_TOP_RIGHT    = new Vector4(1.0f - ZOOM, 1.0f - ZOOM, ZOOM, ZOOM);

        /// <summary>
        /// Changed only when EnableTween actually switches state.
        /// </summary>
        public static int KenBurnsCounter = 0;

        private RawImage _rawImage;

        private List<Vector4> _rects;

        private const float ZOOM = 0.8f;

        private bool _isRunning;


        public void Initialize(RawImage image) {
            _rawImage = image;
        }

        /// <summary>
        /// A call that matches the current state does nothing, so the counter stays balanced.
        /// </summary>
        public void EnableTween(bool enable) {
            if (enable != _isRunning) {
                if (_isRunning) {
                    LeanTween.cancel(_rawImage.gameObject);
                    _rawImage.uvRect = new Rect(0, 0, 1, 1);
                    _isRunning = false;

                    KenBurnsCounter--;
                } else {
                    ResetRandomRects();
                    StartTween();
                    _isRunning = true;

                    KenBurnsCounter++;
                }
            }
        }


        /// <summary>
        /// Eight entries give seven segments; a rectangle listed twice makes a segment with no
        /// movement, that is a pause, and the random draw picks which pair of opposite corners is
        /// visited.
        /// </summary>
        private void ResetRandomRects() {
            _rects = new List<Vector4>();
            _rects.Add(POSITION_INITIAL);
            _rects.Add(POSITION_CENTER);
            _rects.Add(POSITION_CENTER);

            if (Random.value < 0.5f) {
                _rects.Add(POSITION_BOTTOM_LEFT);
                _rects.Add(POSITION_BOTTOM_LEFT);
                _rects.Add(POSITION_TOP_RIGHT);
                _rects.Add(POSITION_TOP_RIGHT);
            } else {
                _rects.Add(POSITION_TOP_LEFT);
                _rects.Add(POSITION_TOP_LEFT);
                _rects.Add(POSITION_BOTTOM_RIGHT);
                _rects.Add(POSITION_BOTTOM_RIGHT);
            }

            _rects.Add(POSITION_INITIAL);
        }

        private void StartTween() {
            // One pass lasts 60 seconds, or 40 on phones, after a random delay of up to 10
            // seconds; setRepeat(-1) loops it without end.
            float duration = 60;

            if (HardwareHelper.IsPhone) {
                duration = 40;
            }

            LeanTween.value(_rawImage.gameObject, 0, 1, duration)
                     .setDelay(Random.value * 10f)
                     .setRepeat(-1)
                     .setOnUpdate(OnUpdate);
        }


        /// <summary>
        /// Smoothstep easing: t = 0.5 stays 0.5, while t = 0.25 becomes 0.15625, so motion starts
        /// and ends slowly.
        /// </summary>
        public Vector4 Vector4Hermite(Vector4 from, Vector4 to, float t) {
            return Vector4Lerp(from, to, t * t * (3.0f - 2.0f * t));
        }

        public Vector4 Vector4Lerp(Vector4 from, Vector4 to, float t) {
            // Clamping keeps the result between the two input vectors.
            t = Mathf.Clamp01(t);

            return new Vector4(
                from.x + (to.x - from.x) * t,
                from.y + (to.y - from.y) * t,
                from.z + (to.z - from.z) * t,
                from.w + (to.w - from.w) * t
            );
        }

        private Rect RectLerp(Vector4 from, Vector4 to, float factor) {
            var vector = Vector4Hermite(from, to, factor);
            return new Rect(vector.x, vector.y, vector.z, vector.w);
        }


        /// <summary>
        /// With eight rectangles count is 7; factor 0.5 gives f = 3.5, index 3 and remainder 0.5,
        /// halfway between _rects[3] and _rects[4]. Factor 1 gives index 7, which has no next
        /// rectangle, so the full texture is shown.
        /// </summary>
        private void OnUpdate(float factor) {
            int count = _rects.Count - 1;

            float f = factor * count;
            int index = (int)Mathf.Floor(f);
            float remainder = f - index;

            if (index < count) {
                Vector4 from = _rects[index];
                Vector4 to = _rects[index + 1];

                _rawImage.uvRect = RectLerp(from, to, remainder);
            } else {
                _rawImage.uvRect = new Rect(0, 0, 1, 1);
            }
        }
    }
}
