/*
 * Shows a tutorial message box from a localised key or raw text. The text is split into paragraphs
 * on blank lines, each paragraph gets its own Text component, and the box is resized to the
 * measured height. ShowStep resolves a key and ShowText stores the request in the _next fields.
 * ShowTextAndSetLayout then applies it, either at once or after a fade-out, before resizing,
 * moving and fading back in. A paragraph may carry a "{!}" or "{>}" marker, which is stripped and
 * replaced by an icon beside that paragraph. Initialize must run before any layout, because it
 * caches the RectTransform used there.
 */
using System;
using System.Collections.Generic;
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    public class TutorialMessageView : MonoBehaviour
    {
        private RectTransform _rectTransform;
        [SerializeField] private CanvasGroup _contentCanvasGroup;

        /// <summary>
        /// Prepended to the step passed to ShowStep to build the localisation key. For example,
        /// prefix "tutorial_shop_step_" with step 3 gives "tutorial_shop_step_3".
        /// </summary>
        public string NextMessageLocalisationPrefix = string.Empty;

        [SerializeField] private Image _exclamationMarkImage;
        [SerializeField] private Image _playImage;
        [SerializeField] private List<Text> _paragraphsTexts;
        [SerializeField] public ButtonContainer ContinueButton;
        [SerializeField] public ButtonContainer YesButton;
        [SerializeField] public ButtonContainer LaterButton;

        private const string SYMBOL_EXCLAMATION_MARK = "{!}";
        private const string SYMBOL_PLAY = "{>}";

        private const float ANIMATION_TIME = 0.1f;

        /// <summary>
        /// The pending message is held between ShowText and the deferred layout. A second ShowText
        /// before the fade ends overwrites it, so the callback lays out the latest request.
        /// </summary>
        private string _nextMessageText;
        private Vector2 _nextMessagePosition;
        private float _nextMessageWidth;
        private TutorialMessageButtons _nextMessageShowButtons;

        private const string PARAGRAPH_SPLITTER = "\n\n";
        private readonly List<string> _paragraphs = new List<string>();
        /// <summary>
        /// -1 means no paragraph carries the marker. SetText resets both indices on every call.
        /// </summary>
        private int _paragraphIndexOfExclamationMarkSymbol = -1;
        private int _paragraphIndexOfPlaySymbol = -1;

        public void Initialize()
        {
            _rectTransform = transform as RectTransform;
        }

        public void ShowStep(int step, float x = 0f, float y = 0f, float width = 1200f,
            TutorialMessageButtons buttons = TutorialMessageButtons.None, bool animated = true)
        {
            ShowStep(step.ToString(), x, y, width, buttons, animated);
        }

        public void ShowStep(string step, float x = 0f, float y = 0f, float width = 1200f,
            TutorialMessageButtons buttons = TutorialMessageButtons.None, bool animated = true)
        {
            string displayText = InternationalizationManager.GetString(NextMessageLocalisationPrefix + step);
            ShowText(displayText, x, y, width, buttons, animated);
        }

        public void ShowText(string text, float x = 0f, float y = 0f, float width = 1200f,
            TutorialMessageButtons buttons = TutorialMessageButtons.None, bool animated = true)
        {
            _nextMessageText = text;
            _nextMessagePosition = new Vector2(x, y);
            _nextMessageWidth = width;
            _nextMessageShowButtons = buttons;

            // When animated, the content fades out over 0.1 s and the layout runs on completion.
            // The move, resize and fade-in follow there.
            if (animated)
            {
                LeanTween.alphaCanvas(_contentCanvasGroup, 0f, ANIMATION_TIME)
                    .setOnComplete(ShowTextAndSetLayout);
            }
            else
            {
                ShowTextAndSetLayout(animated);
            }
        }

        /// <summary>
        /// This parameterless overload can be passed as the LeanTween completion callback, and it
        /// always takes the animated path.
        /// </summary>
        private void ShowTextAndSetLayout()
        {
            ShowTextAndSetLayout(true);
        }

        private void ShowTextAndSetLayout(bool animated)
        {
            // The buttons follow the requested mode: Continue alone, or Yes and Later together.
            // None hides all three.
            ContinueButton.gameObject.SetActive(_nextMessageShowButtons == TutorialMessageButtons.Continue);

            YesButton.gameObject.SetActive(_nextMessageShowButtons == TutorialMessageButtons.YesAndLater);
            LaterButton.gameObject.SetActive(_nextMessageShowButtons == TutorialMessageButtons.YesAndLater);

            // Text is laid out 200 narrower than the box, so a 1200-wide box gives 1000-wide
            // paragraphs. Another 150 is added below the text whenever any buttons show.
            const float padding = 200f;
            float viewHeight = SetText(_nextMessageText, _nextMessageWidth - padding);
            if (_nextMessageShowButtons != TutorialMessageButtons.None)
            {
                const float buttonHeight = 150f;
                viewHeight += buttonHeight;
            }

            Vector2 nextMessageSize = new Vector2(_nextMessageWidth, viewHeight);

            // The position tweens over 0.2 s while the size tweens over 0.1 s. The content fades
            // back in only once the resize has finished.
            if (animated)
            {
                LeanTween.move(_rectTransform, _nextMessagePosition, 0.2f);
                LeanTween.size(_rectTransform, nextMessageSize, ANIMATION_TIME)
                    .setOnComplete(() => { LeanTween.alphaCanvas(_contentCanvasGroup, 1f, ANIMATION_TIME); });
            }
            else
            {
                _rectTransform.anchoredPosition = _nextMessagePosition;
                _rectTransform.sizeDelta = nextMessageSize;
                _contentCanvasGroup.alpha = 1f;
            }
        }

        /// <summary>
        /// Returns the height the text needs: a 50 top margin, each paragraph's height plus 20
        /// spacing, and a 30 bottom margin. For example, paragraphs of 60 and 80 give 50 + 80 + 100
        /// + 30 = 260.
        /// </summary>
        public float SetText(string text, float width)
        {
            _paragraphs.Clear();
            _paragraphIndexOfExclamationMarkSymbol = -1;
            _paragraphIndexOfPlaySymbol = -1;

            GameObjectHelper.EnableGameObject(_exclamationMarkImage.gameObject, false);
            GameObjectHelper.EnableGameObject(_playImage.gameObject, false);

            FindParagraphs(text);

            float currentY = -50f;

            // Paragraphs beyond the number of Text components are not shown, and unused components
            // are hidden.
            for (int i = 0; i < _paragraphsTexts.Count; i++)
            {
                Text paragraphTextComponent = _paragraphsTexts[i];

                bool show = i < _paragraphs.Count;
                GameObjectHelper.EnableGameObject(paragraphTextComponent.gameObject, show);
                if (show)
                {
                    string paragraphText = _paragraphs[i];

                    // Setting the width before reading preferredHeight makes the measurement wrap
                    // at the target width. The 1000 placeholder height is replaced below.
                    paragraphTextComponent.rectTransform.sizeDelta = new Vector2(width, 1_000f);

                    paragraphTextComponent.text = paragraphText;

                    float height = paragraphTextComponent.preferredHeight;

                    // A paragraph with an icon is at least as tall as the icon area (170 or 100).
                    // If both markers sit in one paragraph, only the exclamation icon shows.
                    if (i == _paragraphIndexOfExclamationMarkSymbol)
                    {
                        height = Mathf.Max(170f, height);
                        ShowSymbol(_exclamationMarkImage, currentY);
                    }
                    else if (i == _paragraphIndexOfPlaySymbol)
                    {
                        height = Mathf.Max(100f, height);
                        ShowSymbol(_playImage, currentY);
                    }

                    paragraphTextComponent.SetAnchoredPositionY(currentY);
                    paragraphTextComponent.rectTransform.sizeDelta = new Vector2(width, height);

                    currentY -= height;
                    currentY -= 20f;
                }
            }

            currentY -= 30f; // bottom margin

            return -currentY;
        }

        private void ShowSymbol(Image symbol, float y)
        {
            GameObjectHelper.EnableGameObject(symbol.gameObject, true);
            symbol.SetAnchoredPositionY(y);
        }

        private void FindParagraphs(string text)
        {
            // Splits recursively on "\n\n". A splitter at index 0 is not taken, so text that
            // begins with a blank line stays one paragraph. Text without a splitter, including an
            // empty string, yields a single paragraph.
            int indexOfParagraphSplitter = text.IndexOf(PARAGRAPH_SPLITTER);
            if (indexOfParagraphSplitter > 0)
            {
                string paragraph = text.Substring(0, indexOfParagraphSplitter);
                AddParagraph(paragraph);
                text = text.Remove(0, indexOfParagraphSplitter + PARAGRAPH_SPLITTER.Length);
                FindParagraphs(text);
            }
            else
            {
                AddParagraph(text);
            }
        }

        private void AddParagraph(string paragraph)
        {
            int index = _paragraphs.Count;
            // If several paragraphs contain the same marker, the last one's index is kept. Markers
            // are removed and whitespace is trimmed before the paragraph is stored.
            if (paragraph.Contains(SYMBOL_EXCLAMATION_MARK))
            {
                _paragraphIndexOfExclamationMarkSymbol = index;
            }

            if (paragraph.Contains(SYMBOL_PLAY))
            {
                _paragraphIndexOfPlaySymbol = index;
            }

            paragraph = paragraph.Replace(SYMBOL_EXCLAMATION_MARK, string.Empty).Replace(SYMBOL_PLAY, string.Empty)
                .Trim();
            _paragraphs.Add(paragraph);
        }
    }
}
