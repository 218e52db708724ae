/*
 * Displays a horizontally paged carousel of promotions and news items using three recycled item
 * views, and can expand the current spotlight to the full inner size to show its details.
 * OnPagingTo snaps the target to whole pages and scrolls; OnPagingCompleted resets the content to
 * the middle, shifts _promoIndex, rotates the three item views and reloads their promos, so the
 * carousel wraps endlessly. A coroutine started by Initialize advances one page every five seconds
 * while the view is closed and idle. ToggleSpotlightVisibility animates between page size and
 * inner size, blocking interaction and scrolling while State is Animating, and ShowSpotlight fills
 * either the offer and thumbnail views or the two news views depending on the item. Initialize
 * must run before the other methods.
 */
using System.Collections;
using System.Collections.Generic;

using ProtoDataModel;


using SolbeVan.Fenvitia.Helpa.ExtensionMethods;
using SolbeVan.Fenvitia.Helpa.Helpers;

using UnityEngine;
using UnityEngine.UI;

namespace CydeRio {
    public class SpotlightView : AbstractPagingView {
        /// <summary>
        /// Seconds for the offer and thumbnail fades while paging in the opened state.
        /// </summary>
        private static readonly float FADE_ANIMATION_TIME = 0.15f;


        RectTransform _rectTransform;

        [SerializeField] Image _backgroundImage;

        /// <summary>
        /// Three recycled pages placed at -pageWidth, 0 and +pageWidth in the content; after each
        /// page change the references rotate so _itemMiddle always shows _promoIndex.
        /// </summary>
        SpotlightItemView _itemLeft;
        SpotlightItemView _itemMiddle;
        SpotlightItemView _itemRight;

        [SerializeField] public SpotlightOfferView OfferView;
        [SerializeField] public SpotlightThumbnailView ThumbnailView;

        [SerializeField] public SpotlightNewsView HeaderNewsView;
        [SerializeField] public SpotlightNewsView BodyNewsView;

        List<PuzzleContainer> _promos;
        /// <summary>
        /// Unbounded position in _promos; it may go negative or past the count and is wrapped by
        /// CalculateActualSpotlightIndex.
        /// </summary>
        int _promoIndex;

        /// <summary>
        /// Time.time after which the next auto-advance may happen; the initial 5 delays the first
        /// one until five seconds of game time.
        /// </summary>
        float _timeOfNextAutoRotation = 5f;


        /// <summary>
        /// Page size; -1 until Initialize reads the rect size or SetSize sets it.
        /// </summary>
        float _pageWidth = -1f;
        float _pageHeight = -1f;


        public void ResetAutoRotateTimer() {
            _timeOfNextAutoRotation = Time.time + 5f;
        }

        /// <summary>
        /// The timer is reset before the checks, so a skipped rotation waits another full five
        /// seconds. Advancing needs at least three promos, all three images loaded, scrolling
        /// enabled, no touch and the closed state; ScrollTo(-1, -pageWidth, 1f) slides one page
        /// left over a second, bringing the right item into view.
        /// </summary>
        private IEnumerator AutoRotateCoroutine() {
            while (true) {
                while (Time.time < _timeOfNextAutoRotation) {
                    yield return null;
                }

                ResetAutoRotateTimer();

                if (_promos == null || _promos.Count < 3) {
                    continue;
                }

                if (_itemLeft.Image.texture == null || (_itemMiddle.Image.texture == null) ||
                    (_itemRight.Image.texture == null)) {
                    continue;
                }

                if (!_scrollRect.enabled) {
                    continue;
                }

                if (IsTouchingScrollRect()) {
                    continue;
                }

                if (State != SpotlightViewState.Closed) {
                    continue;
                }

                ScrollTo(-1, -_pageWidth, 1f);
            }
        }

        /// <summary>
        /// ToggleSpotlightVisibility and its coroutine move this from Closed through Animating to
        /// Opened and back; auto-rotation runs only while Closed.
        /// </summary>
        public SpotlightViewState State { get; set; }


        public void Initialize() {
            InitializePaging();

            State = SpotlightViewState.Closed;

            _rectTransform = this.GetRectTransform();

            _pageWidth = _rectTransform.sizeDelta.x;
            _pageHeight = _rectTransform.sizeDelta.y;


            // The first three SpotlightItemView children of the content become left, middle and
            // right; positions are set later by UpdateSpotlightImages.
            SpotlightItemView[] items = _scrollRect.content.GetComponentsInChildren<SpotlightItemView>();
            _itemLeft = items[0];
            _itemMiddle = items[1];
            _itemRight = items[2];

            _itemLeft.Initialize();
            _itemMiddle.Initialize();
            _itemRight.Initialize();


            OfferView.Initialize();
            ThumbnailView.Initialize();


            // Each call starts another auto-rotation coroutine, so Initialize is meant to run
            // once.
            GetComponent<RectMask2D>().enabled = true;
            StartCoroutine(AutoRotateCoroutine());
        }

        public void SetSize(float width, float height) {
            _pageWidth = width;
            _pageHeight = height;
            var size = new Vector2(width, height);
            this.GetRectTransform().sizeDelta = size;
            _backgroundImage.rectTransform.sizeDelta = size;

            _scrollRect.GetRectTransform().sizeDelta = size;
            // The content is three pages wide, and position zero shows the middle page.
            _scrollRect.content.sizeDelta = new Vector2(3f * _pageWidth, height);
            _scrollRect.content.anchoredPosition = Vector2.zero;

            _itemLeft.SetSize(size);
            _itemMiddle.SetSize(size);
            _itemRight.SetSize(size);

            UpdateSpotlightImages();
        }

        /// <summary>
        /// _promoIndex is kept, so a new list continues from the old index, wrapped to the new
        /// count.
        /// </summary>
        public void ShowSpotlights(List<PuzzleContainer> promos) {
            _promos = promos;
            UpdateSpotlightImages();
            DownloadSpotlightImages();
        }

        public void ReloadCurrentSpotlight() {
            if (OfferView.Puzzle != null) {
                ShowSpotlight(OfferView.Puzzle, false);
            }
        }

        /// <summary>
        /// Unanimated calls set the background colour here; animated browsing gets it from
        /// OnPagingTo. A non-empty interactionType logs an analytics event, and an item with
        /// neither promo nor news leaves the views unchanged.
        /// </summary>
        public void ShowSpotlight(PuzzleContainer puzzleContainer, bool animated = false, string interactionType = null) {
            if (animated == false) {
                SetBackgroundColor(puzzleContainer, false);
            }

            if (puzzleContainer.PromoItemMessage != null) {
                // Loads the containers for the puzzles listed in the promo, from all sources, with
                // no category or sort order.
                var puzzles = PersistenceManager.Instance.LoadPuzzlesByCategoryAndSortOrder(PuzzleSource.All, null, null, puzzleContainer.PromoItemMessage.puzzles);

                OfferView.ShowSpotlight(puzzleContainer, puzzles);

                ThumbnailView.SetVisible(true);
                ThumbnailView.ShowPuzzles(puzzles);

                HeaderNewsView.SetVisible(false, animated);
                BodyNewsView.SetVisible(false, animated);

                if (!string.IsNullOrEmpty(interactionType)) {
                    string spotlightName = puzzleContainer.TrackingID;
                    AnalyticsManager.LogEvent("Saw Spotlight Puzzles", "Spotlight", spotlightName, "Interaction Type", interactionType);
                }
            } else if (puzzleContainer.NewsItemMessage != null) {
                NewsItemMessage newsItemMessage = puzzleContainer.NewsItemMessage;

                HeaderNewsView.ShowParagraphs(puzzleContainer, newsItemMessage.headerParagraphs, animated);
                BodyNewsView.ShowParagraphs(puzzleContainer, newsItemMessage.bodyParagraphs, animated);

                OfferView.SetVisible(false);
                ThumbnailView.SetVisible(false);

                if (!string.IsNullOrEmpty(interactionType)) {
                    string newsItemName = puzzleContainer.TrackingID;
                    AnalyticsManager.LogEvent("Saw News Item", "News", newsItemName, "Interaction Type", interactionType);
                }
            }
        }

        public void SetBackgroundColor(PuzzleContainer puzzleContainer, bool animated = true) {
            var backgroundColor = puzzleContainer.BackgroundColor;
            HeaderNewsView.SetBackgroundColor(backgroundColor, animated);
            BodyNewsView.SetBackgroundColor(backgroundColor, animated);
        }


        /// <summary>
        /// Ignored mid-animation. Opening activates and fills the offer and thumbnail views and
        /// ends with this view last among its siblings, so it draws over them; closing shows all
        /// main menu views again before the shrink starts.
        /// </summary>
        public void ToggleSpotlightVisibility(PuzzleContainer puzzleContainer) {
            if (State == SpotlightViewState.Animating) {
                return;
            }

            AudioManager.PlayClick();

            bool open = State == SpotlightViewState.Closed;
            bool close = !open;

            State = SpotlightViewState.Animating;
            InteractionSpacer.Block = true;
            _scrollRect.enabled = false;

            if (open) {
                SetOfferViewAndContentViewVisible(true);
                ShowSpotlight(puzzleContainer, false, "Click");
                transform.SetAsFirstSibling();
                transform.SetAsLastSibling();
            } else {
                MainMenu.Instance.SetAllViewsVisibleExcept(true, null);
            }

            ResetAutoRotateTimer();

            StartCoroutine(ToggleSpotlightVisibilityCoroutine(close, open));
        }

        /// <summary>
        /// Waits one frame before the 0.3 second size tween; when closing, the sizes are swapped so
        /// the view shrinks from inner size back to page size.
        /// </summary>
        private IEnumerator ToggleSpotlightVisibilityCoroutine(bool shouldClose, bool shouldOpen) {
            yield return null;

            var fromSize = new Vector2(_pageWidth, _pageHeight);
            var toSize = new Vector2(MainMenuLayouter.InnerWidth, MainMenuLayouter.InnerHeight);

            if (shouldClose) {
                Vector2 tmp = fromSize;
                fromSize = toSize;
                toSize = tmp;
            }

            LeanTween.value(gameObject, fromSize, toSize, 0.3f)
                .setOnUpdate((Vector2 size) => {
                    SetOfferViewAndContentViewVisible(false);
                    SetOfferViewAndContentViewVisible(true);

                    _rectTransform.sizeDelta = size;
                })
                .setOnComplete(() => {
                    // Opening hides every other main menu view, closing deactivates the detail
                    // views; either way interaction and scrolling come back only here.
                    if (shouldOpen) {
                        MainMenu.Instance.SetAllViewsVisibleExcept(false, this);
                        State = SpotlightViewState.Opened;
                        TutorialManager.SignalPerformedCommand(TutorialCommand.SpotlightOpen);
                    } else {
                        SetOfferViewAndContentViewVisible(false);
                        State = SpotlightViewState.Closed;
                        TutorialManager.SignalPerformedCommand(TutorialCommand.SpotlightClose);
                    }

                    InteractionSpacer.Block = false;
                    _scrollRect.enabled = true;
                });
        }

        private void SetOfferViewAndContentViewVisible(bool visible) {
            OfferView.gameObject.SetActive(visible);
            ThumbnailView.gameObject.SetActive(visible);
        }


        /// <summary>
        /// Wraps any index into range: with 5 promos, -1 gives 4 and 7 gives 2; an empty list gives
        /// -1, which GetSpotlightAtIndex turns into null.
        /// </summary>
        private int CalculateActualSpotlightIndex(int index) {
            if (_promos.Count > 0) {
                while (index < 0) {
                    index += _promos.Count;
                }

                return index % _promos.Count;
            }

            return -1;
        }

        private PuzzleContainer GetSpotlightAtIndex(int index) {
            int actualIndex = CalculateActualSpotlightIndex(index);

            if (actualIndex >= 0) {
                return _promos[actualIndex];
            }

            return null;
        }


        /// <summary>
        /// Restores the -pageWidth, 0, +pageWidth layout after the references rotate or the size
        /// changes.
        /// </summary>
        public void UpdateSpotlightImages() {
            _itemLeft.SetPosition(-_pageWidth);
            _itemMiddle.SetPosition(0f);
            _itemRight.SetPosition(_pageWidth);
        }

        /// <summary>
        /// Left shows the previous promo and right the next; with one promo all three show it.
        /// </summary>
        private void DownloadSpotlightImages() {
            DownloadImage(_itemLeft, _promoIndex - 1);
            DownloadImage(_itemMiddle, _promoIndex);
            DownloadImage(_itemRight, _promoIndex + 1);
        }


        private void DownloadImage(SpotlightItemView item, int index) {
            PuzzleContainer puzzleContainer = GetSpotlightAtIndex(index);
            item.ShowPromo(puzzleContainer);
        }


        protected override void OnStartedScrolling() {
        }

        /// <summary>
        /// targetX is snapped with RoundToMultiple and clamped to one page either side of the
        /// middle, so with width 1000 a target of -1800 becomes -1000. A real page change plays the
        /// swipe sound.
        /// </summary>
        protected override void OnPagingTo(int direction, float targetX) {
            float minX = -_pageWidth;
            float maxX = _pageWidth;

            targetX = targetX.RoundToMultiple(_pageWidth);
            targetX = Mathf.Clamp(targetX, minX, maxX);

            if (direction != 0) {
                AudioPlayer.PlaySound("TouchSwipe");
            }

            ScrollTo(direction, targetX, 0.2f);

            if (State == SpotlightViewState.Opened) {
                // In the opened state the details fade out and the background switches to
                // _promoIndex - direction, the same index OnPagingCompleted moves to.
                if (direction != 0) {
                    TweenCanvasGroup(OfferView.CanvasGroup, 0);
                    TweenCanvasGroup(ThumbnailView.CanvasGroup, 0);

                    // Farben sofort umschalten
                    var toSpotlight = GetSpotlightAtIndex(_promoIndex - direction);

                    if (toSpotlight != null) {
                        SetBackgroundColor(toSpotlight);
                    }
                }
            }

            ResetAutoRotateTimer();
        }

        private void TweenCanvasGroup(CanvasGroup group, float alpha) {
            LeanTween.cancel(group.gameObject);
            LeanTween.alphaCanvas(group, alpha, FADE_ANIMATION_TIME);
        }

        /// <summary>
        /// After a page change the content jumps back to zero and the references rotate so the view
        /// now in the middle shows the page just scrolled to: for direction -1 the old right item
        /// becomes the middle one and _promoIndex rises by one. The outer two then load their new
        /// neighbours, and in the opened state the details fade back in with the new spotlight.
        /// Scrolling is re-enabled even when direction is 0.
        /// </summary>
        protected override void OnPagingCompleted(int direction) {
            if (direction != 0) {
                _scrollRect.content.anchoredPosition = Vector2.zero;

                _promoIndex -= direction;

                if (direction < 0) {
                    SpotlightItemView tmp = _itemLeft;
                    _itemLeft = _itemMiddle;
                    _itemMiddle = _itemRight;
                    _itemRight = tmp;
                } else if (direction > 0) {
                    SpotlightItemView tmp = _itemRight;
                    _itemRight = _itemMiddle;
                    _itemMiddle = _itemLeft;
                    _itemLeft = tmp;
                }

                UpdateSpotlightImages();
                DownloadSpotlightImages();

                if (State == SpotlightViewState.Opened) {
                    TweenCanvasGroup(OfferView.CanvasGroup, 1);
                    TweenCanvasGroup(ThumbnailView.CanvasGroup, 1);

                    var toSpotlight = GetSpotlightAtIndex(_promoIndex);

                    if (toSpotlight != null) {
                        ShowSpotlight(toSpotlight, true, "Browse");
                    }
                }
            }

            _scrollRect.enabled = true;
        }
    }
}
