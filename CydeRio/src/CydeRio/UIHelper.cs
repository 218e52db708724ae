using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    /// <summary>
    /// Builds and places the UI elements that the main menu creates at run time.
    /// </summary>
    public static class UIHelper
    {
        private const float CROSS_FADE_TIME = 0.15f;

        /// <summary>
        /// A white, centred label in the menu font.
        /// </summary>
        public static Text CreateText(Component parent, string name, int fontSize)
        {
            Text text = Create<Text>(parent, name);
            text.font = MainMenu.Instance.SerializedAssets.Font;
            text.fontSize = fontSize;
            text.alignment = TextAnchor.MiddleCenter;
            text.color = Color.white;
            return text;
        }

        public static Image CreateImage(Component parent, string name)
        {
            return Create<Image>(parent, name);
        }

        public static RawImage CreateRawImage(Component parent, string name)
        {
            return Create<RawImage>(parent, name);
        }

        private static T Create<T>(Component parent, string name) where T : Component
        {
            T component = new GameObject(name).AddComponent<T>();
            component.transform.SetParent(parent.transform, false);
            return component;
        }

        public static void SetPivotAndAnchor(this Component component, Vector2 pivotAndAnchor)
        {
            RectTransform rectTransform = (RectTransform)component.transform;
            rectTransform.pivot = pivotAndAnchor;
            SetAnchor(rectTransform, pivotAndAnchor);
        }

        public static void SetAnchor(RectTransform rectTransform, Vector2 anchor)
        {
            rectTransform.anchorMin = anchor;
            rectTransform.anchorMax = anchor;
        }

        /// <summary>
        /// Places the image beside the text as drawn: pivot counts in text sizes from the text's
        /// position, e.g. (-1, 0) one text width to the left, and offset is added in units.
        /// </summary>
        public static void AnchorImageRelativeToText(Image image, Text text, Vector2 pivot, Vector2 offset)
        {
            Vector2 textSize = new Vector2(text.preferredWidth, text.preferredHeight);
            image.rectTransform.anchoredPosition = text.rectTransform.anchoredPosition + Vector2.Scale(pivot, textSize) + offset;
        }

        /// <summary>
        /// Animated, the text fades out, changes and fades back in.
        /// </summary>
        public static void CrossFadeText(Text text, string value, bool animated)
        {
            LeanTween.cancel(text.gameObject);
            if (!animated)
            {
                text.text = value;
                return;
            }
            LeanTween.alpha(text.rectTransform, 0f, CROSS_FADE_TIME).setOnComplete(() =>
            {
                text.text = value;
                LeanTween.alpha(text.rectTransform, 1f, CROSS_FADE_TIME);
            });
        }
    }
}
