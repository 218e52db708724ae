using System;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    /// <summary>
    /// Base of the main menu's dialogs and panels. A hidden view is an inactive GameObject; the
    /// show and hide animations activate it first and deactivate it last.
    /// </summary>
    public class ViewBase : MonoBehaviour
    {
        [SerializeField]
        protected Image _background;

        protected float _animationDuration = 0.3f;

        private LTDescr _visibilityTween;

        public float AnimationDuration
        {
            get { return _animationDuration; }
        }

        public bool IsVisible
        {
            get { return gameObject.activeSelf; }
        }

        public virtual void Initialize()
        {
            gameObject.SetActive(false);
        }

        protected LTDescr SetVisibleWithScale(bool visible, Vector2 hiddenScale, Vector2 shownScale, Action onComplete = null)
        {
            if (visible)
            {
                gameObject.SetActive(true);
                transform.localScale = new Vector3(hiddenScale.x, hiddenScale.y, 1);
            }
            Vector2 scale = visible ? shownScale : hiddenScale;
            return Animate(visible, LeanTween.scale(gameObject, new Vector3(scale.x, scale.y, 1), _animationDuration), onComplete);
        }

        protected void SetVisibleWithPosition(bool visible, Vector2 hiddenPosition, Vector2 shownPosition)
        {
            if (visible)
            {
                gameObject.SetActive(true);
                transform.localPosition = hiddenPosition;
            }
            Animate(visible, LeanTween.moveLocal(gameObject, visible ? shownPosition : hiddenPosition, _animationDuration), null);
        }

        /// <summary>
        /// A new animation replaces the running one, so a late hide cannot deactivate a view that
        /// was shown again. The view is deactivated before onComplete, which thus reads the new state.
        /// </summary>
        private LTDescr Animate(bool visible, LTDescr tween, Action onComplete)
        {
            if (_visibilityTween != null)
            {
                LeanTween.cancel(gameObject, _visibilityTween.uniqueId, false);
            }
            _visibilityTween = tween;
            return tween.setOnComplete(() =>
            {
                _visibilityTween = null;
                gameObject.SetActive(visible);
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }
}
