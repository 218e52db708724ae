/*
 * Shows a popup list of text labels laid out in columns of up to MAX_ROWS rows, moves a highlight
 * to the label under the pointer and reports the chosen label through OnSelected. Initialize must
 * run first: it destroys any existing child Text objects, hides the popup without animation and
 * wires the background button to close it. Show rebuilds the labels, sizes the panel, preselects
 * the current value and opens the view. OnEvent then tracks the pointer, and a click or drag end
 * on an acceptable label starts CloseView, which raises OnSelected and hides the popup a frame
 * later. When an accept-only item is set, only that label can be committed, and tutorial commands
 * are signalled as the popup finishes opening or closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SolbeVan.Fenvitia.Helpa.Helpers;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CydeRio {
    public class PopoverSelectionView : AbstractSelectionView {
        /// <summary>
        /// Upper bound on rows per column; further items spill into extra columns.
        /// </summary>
        public static int MAX_ROWS = 8;

        [SerializeField] Button _closeBackgroundButton;
        [SerializeField] RectTransform _rectTransform;
        [SerializeField] Image _selectionImage;


        /// <summary>
        /// Labels currently in the popup, in the order Show creates them (column by column);
        /// SetSelection and OnEvent search this list.
        /// </summary>
        readonly List<Text> _textItems = new List<Text>();
        /// <summary>
        /// Set once Show has opened the popup and cleared on hide or commit; while false OnEvent
        /// ignores pointer input, which also stops a second commit while CloseView is running.
        /// </summary>
        bool _opened;
        /// <summary>
        /// Text of the highlighted label, or null while nothing is highlighted.
        /// </summary>
        string _lastItem;
        /// <summary>
        /// When not null or empty, the only label CanAcceptItem lets the user commit.
        /// </summary>
        string _acceptOnlyItem;


        public List<Text> TextItems {
            get { return _textItems; }
        }

        public event Action<string> OnSelected;


        public override void Initialize() {
            base.Initialize();

            CleanUp();
            SetVisible(false, false);

            MainMenu.Connect(_closeBackgroundButton, () => {
                if (IsVisible) {
                    SetVisible(false);
                }
            });
        }

        /// <summary>
        /// Gathers every Text under this object, inactive ones included, into _textItems, destroys
        /// their game objects and then empties the list so it keeps no references to them.
        /// </summary>
        private void CleanUp() {
            GetComponentsInChildren(true, _textItems);

            foreach (var item in _textItems) {
                Destroy(item.gameObject);
            }

            _textItems.Clear();
        }


        /// <summary>
        /// Animated changes scale the view between zero and one and signal tutorial commands when
        /// finished; unanimated ones only toggle the game object and signal nothing. Hiding always
        /// clears _opened, and the background close button is shown exactly while the popup is, so
        /// a tap outside closes it.
        /// </summary>
        public void SetVisible(bool visible, bool animated = true) {
            if (animated) {
                SetVisibleWithScale(visible, Vector2.zero, Vector2.one, () => {
                    if (visible) {
                        TutorialManager.SignalPerformedCommand(TutorialCommand.ShopOpenSorting);
                    } else {
                        // The price tutorial step counts only when the popup closes animated while
                        // an accept-only item is set.
                        if (!string.IsNullOrEmpty(_acceptOnlyItem)) {
                            TutorialManager.SignalPerformedCommand(TutorialCommand.ShopSelectedPrice);
                        }
                    }
                });
            } else {
                gameObject.SetActive(visible);
            }

            if (!visible) {
                _opened = false;
            }

            _closeBackgroundButton.gameObject.SetActive(visible);
        }


        /// <summary>
        /// Shop popups get a blue highlight, every other scroll view type a green one.
        /// </summary>
        private void SetStyle(ThumbnailScrollViewType type) {
            if (type == ThumbnailScrollViewType.Shop) {
                _selectionImage.color = ColorHelper.CreateColor(27, 169, 247, 1f);
            } else {
                _selectionImage.color = ColorHelper.CreateColor(0, 165, 0, 1f);
            }
        }

        /// <summary>
        /// Example: 10 items give rows = min(10, 8) = 8 and columns = ceil(10 / 8) = 2, so column 0
        /// holds indices 0 to 7 and column 1 holds 8 and 9.
        /// </summary>
        public void Show(ThumbnailScrollViewType type, List<string> items, string currentItem, string acceptOnlyItem) {
            CleanUp();

            _acceptOnlyItem = acceptOnlyItem;


            SetStyle(type);

            int itemCount = items.Count;
            int rows = Mathf.Min(itemCount, MAX_ROWS);
            int columns = Mathf.CeilToInt((float)itemCount / rows);
            const int border = 20;


            float currentWidth = border;
            float currentHeight = 0;

            for (int column = 0; column < columns; ++column) {
                float maxLabelWidth = 0;
                var texts = new List<Text>();

                for (int row = 0; row < rows; ++row) {
                    int index = column * rows + row;

                    if (index < items.Count) {
                        string item = items[index];


                        // Each label first gets a wide 900 by 100 box so preferredWidth measures
                        // its whole text before the column width is known.
                        Text text = UIHelper.CreateText(this, "Item " + item, 60);
                        text.text = item;
                        text.color = Color.black;
                        text.SetPivotAndAnchor(new Vector2(0, 1));
                        text.rectTransform.pivot = new Vector2(0.5f, 0.5f);

                        text.alignment = TextAnchor.MiddleLeft;
                        text.rectTransform.sizeDelta = new Vector2(900, 100);

                        maxLabelWidth = Mathf.Max(maxLabelWidth, text.preferredWidth);

                        texts.Add(text);
                    }
                }


                // Second pass, once the widest label is known: x is the column's left edge plus
                // half its width because the pivot is centred, and y steps down 100 per row,
                // starting 50 below the 20 border so it lands on the row centre.
                currentHeight = border;

                foreach (Text text in texts) {
                    text.rectTransform.anchoredPosition = new Vector2(currentWidth + maxLabelWidth / 2, -50 - currentHeight);
                    text.rectTransform.sizeDelta = new Vector2(maxLabelWidth, 100);

                    currentHeight += 100;
                }

                _textItems.AddRange(texts);


                // Each column adds its width plus a 20 border, so two columns 200 and 150 wide
                // give 20 + 200 + 20 + 150 + 20 = 410.
                currentWidth += maxLabelWidth;
                currentWidth += border;
            }


            currentHeight += border;

            // Height comes from the row count alone: 100 per row plus 20 at top and bottom, so 8
            // rows give 840.
            float initialHeight = 40 + 100 * rows;
            _rectTransform.sizeDelta = new Vector2(currentWidth, initialHeight);


            // Highlights the label matching the current value; if none matches no item is selected.
            _lastItem = null;
            // The match is an exact string comparison, and the first matching label wins if the
            // items repeat.
            foreach (Text text in _textItems) {
                if (text.text.Equals(currentItem)) {
                    SetSelection(text);
                    break;
                }
            }


            SetVisible(true);
            _opened = true;
        }


        /// <summary>
        /// Any event moves the highlight to the label GetClosestComponent finds for it; only a
        /// click or drag end tries to commit the highlighted label.
        /// </summary>
        protected override void OnEvent(BaseEventData eventData, EventTriggerType type) {
            if (!_opened) {
                return;
            }

            Text text = GetClosestComponent<Text>(_textItems, eventData);

            if (text != null) {
                if (!text.text.Equals(_lastItem)) {
                    SetSelection(text);
                }
            }

            if (type == EventTriggerType.PointerClick || type == EventTriggerType.EndDrag) {
                // A label CanAcceptItem rejects stays highlighted and the popup stays open;
                // _opened is cleared before the coroutine starts so later events cannot commit
                // again.
                if (_lastItem != null && CanAcceptItem(_lastItem)) {
                    _opened = false;

                    StartCoroutine(CloseView());
                }
            }
        }

        /// <summary>
        /// With no accept-only item every label is allowed; otherwise only an exactly equal text.
        /// </summary>
        private bool CanAcceptItem(string item) {
            if (String.IsNullOrEmpty(_acceptOnlyItem)) {
                return true;
            }

            return _acceptOnlyItem.Equals(item);
        }

        /// <summary>
        /// Plays the click, waits a frame, raises OnSelected, waits another frame and then hides
        /// the popup animated, so subscribers handle the selection while it is still shown.
        /// </summary>
        private IEnumerator CloseView() {
            AudioManager.PlayClick();
            yield return null;

            OnSelected(_lastItem);
            yield return null;

            SetVisible(false);
        }

        /// <summary>
        /// The chosen label turns white and all others black; the highlight image is centred on the
        /// label and 20 larger each way, so a 200 by 100 label gets a 220 by 120 image.
        /// </summary>
        private void SetSelection(Text text) {
            _lastItem = text.text;


            foreach (Text other in _textItems) {
                if (other == text) {
                    other.color = Color.white;
                } else {
                    other.color = Color.black;
                }
            }


            _selectionImage.rectTransform.anchoredPosition = text.rectTransform.anchoredPosition;

            Vector2 textSize = text.rectTransform.sizeDelta;
            _selectionImage.rectTransform.sizeDelta = textSize + new Vector2(20, 20);
        }
    }
}
