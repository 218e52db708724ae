/*
 * Full-screen blocking spinner. Showing it activates the object, blocks interaction and starts an
 * endless rotation; hiding reverses all three.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    public class LoadingIndicatorView : MonoBehaviour
    {
        [SerializeField] private Image _blockingBackgroundImage;
        [SerializeField] private Image _indicatorImage;

        public void Initialize()
        {
            transform.localPosition = Vector3.zero;
            gameObject.SetActive(false);
        }

        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
            InteractionSpacer.Block = visible;
            if (visible)
            {
                SpinLoadingIndicator(_indicatorImage, 1);
            }
            else
            {
                // Cancels every tween on the indicator, which stops the repeating spin.
                LeanTween.cancel(_indicatorImage.gameObject);
            }
        }

        public static void SpinLoadingIndicator(Image image, float time)
        {
            // One clockwise turn every time seconds, repeated forever. It ignores the time scale,
            // so it keeps spinning when time is scaled to zero.
            LeanTween.rotateAroundLocal(image.gameObject, new Vector3(0.0f, 0.0f, 1.0f), -360.0f, time).setEase(LeanTweenType.linear).setIgnoreTimeScale(true).setRepeat(-1);
        }
    }
}
