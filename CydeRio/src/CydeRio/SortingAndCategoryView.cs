/*
 * Holds two buttons whose labels store the current sort order and category of a thumbnail list,
 * plus a shared PopoverSelectionView offering the choices for whichever button was pressed.
 * Initialize must run once: it initializes the popover, subscribes to its selections, fills both
 * choice lists with localized strings, sets the button labels to the defaults, wires the buttons
 * and hides the view. Pressing a button toggles the popover, and a selection writes the chosen
 * text into the button remembered in _targetButton and reloads the shop or the puzzle list, which
 * can read the values back through SortOrder and Category. While the tutorial waits for the
 * sorting step, only the price option can be chosen.
 */
using System.Collections.Generic;
using ProtoDataModel;
using UnityEngine;

namespace CydeRio {
    public class SortingAndCategoryView : ViewBase {
        [SerializeField] ButtonContainer _sortingButton;
        [SerializeField] ButtonContainer _categoryButton;

        [SerializeField] public PopoverSelectionView PopoverSelectionView;

        /// <summary>
        /// Picks the sorting choices, the popover colour and which list reloads after a selection.
        /// </summary>
        ThumbnailScrollViewType Type;

        /// <summary>
        /// Button whose popover was last opened; OnSelectedPopover writes into it. While it is
        /// null, selections are ignored.
        /// </summary>
        private ButtonContainer _targetButton;

        /// <summary>
        /// Both lists are cleared and refilled by the Update methods rather than replaced.
        /// </summary>
        readonly List<string> _choicesSorting = new List<string>();
        readonly List<string> _choicesCategory = new List<string>();


        public ButtonContainer SortingButton {
            get { return _sortingButton; }
        }

        public ButtonContainer CategoryButton {
            get { return _categoryButton; }
        }


        public void Initialize(ThumbnailScrollViewType type) {
            Type = type;

            PopoverSelectionView.Initialize();
            PopoverSelectionView.OnSelected += OnSelectedPopover;

            string defaultSorting = UpdateSortingChoices(type);
            _sortingButton.Text.text = defaultSorting;

            // Categories come from the last stored shop info message.
            List<CategoryMessage> categories = PersistenceManager.Instance.LastShopInfoMessage.categories;

            string defaultCategory = UpdateCategoryChoices(categories);
            _categoryButton.Text.text = defaultCategory;

            MainMenu.Connect(_sortingButton.Button, () => {
                // Pressing either button while the popover is visible only closes it, even if it
                // shows the other button's list.
                if (PopoverSelectionView.IsVisible) {
                    PopoverSelectionView.SetVisible(false);
                } else {
                    LayoutPopoverSelection(_sortingButton, true);

                    // During the open-sorting tutorial step only the localized price option can be
                    // committed; otherwise any choice can.
                    string acceptOnlyItem = null;

                    if (TutorialManager.IsWaitingForCommand(TutorialCommand.ShopOpenSorting)) {
                        acceptOnlyItem = InternationalizationManager.GetString("scrollview_sorting_price");
                    }

                    ShowPopover(_choicesSorting, _sortingButton, acceptOnlyItem);
                }
            }, true, TutorialCommand.ShopOpenSorting);

            MainMenu.Connect(_categoryButton.Button, () => {
                if (PopoverSelectionView.IsVisible) {
                    PopoverSelectionView.SetVisible(false);
                } else {
                    // The sorting popover hangs from its top left corner, the category popover
                    // from its top right.
                    LayoutPopoverSelection(_categoryButton, false);
                    ShowPopover(_choicesCategory, _categoryButton, null);
                }
            });

            SetVisible(false, false);
        }


        /// <summary>
        /// The button's current label is passed as the current item so the popover highlights it.
        /// </summary>
        private void ShowPopover(List<string> choices, ButtonContainer button, string acceptOnlyItem) {
            _targetButton = button;
            PopoverSelectionView.Show(Type, choices, button.Text.text, acceptOnlyItem);
        }


        private void OnSelectedPopover(string item) {
            // Both known buttons are handled the same way; the check only drops selections that
            // arrive without a known target.
            if (_targetButton == _sortingButton) {
                _targetButton.Text.text = item;
            } else if (_targetButton == _categoryButton) {
                _targetButton.Text.text = item;
            } else {
                return;
            }

            // Types other than Shop and MyPuzzles update the label without reloading anything.
            if (Type == ThumbnailScrollViewType.Shop) {
                MainMenu.Instance.ReloadShop();
            } else if (Type == ThumbnailScrollViewType.MyPuzzles) {
                MainMenu.Instance.ReloadMyPuzzles();
            }
        }


        /// <summary>
        /// Category and SortOrder read the button labels, so they return localized display text.
        /// </summary>
        public string Category {
            get { return _categoryButton.Text.text; }
        }

        public string SortOrder {
            get { return _sortingButton.Text.text; }
        }


        public void SetVisible(bool visible, bool animated = true) {
            if (animated) {
                // Scaling from (1, 0) makes the view unfold vertically at full width.
                SetVisibleWithScale(visible, new Vector2(1, 0), Vector2.one);
            } else {
                gameObject.SetActive(visible);
            }
        }


        /// <summary>
        /// The pivot is moved to the chosen top corner before positioning, so that corner lands on
        /// the button's position.
        /// </summary>
        public void LayoutPopoverSelection(ButtonContainer button, bool left) {
            var popoverTransform = PopoverSelectionView.transform as RectTransform;

            if (left) {
                popoverTransform.pivot = new Vector2(0, 1);
            } else {
                popoverTransform.pivot = new Vector2(1, 1);
            }

            PopoverSelectionView.transform.position = button.transform.position;
        }


        /// <summary>
        /// Returns the first choice, which is the default; Shop and other types each get a
        /// different list of four.
        /// </summary>
        public string UpdateSortingChoices(ThumbnailScrollViewType type) {
            _choicesSorting.Clear();

            string defaultValue = null;

            if (type == ThumbnailScrollViewType.Shop) {
                defaultValue = InternationalizationManager.GetString("scrollview_sorting_releasedate");
                _choicesSorting.Add(defaultValue);
                _choicesSorting.Add(InternationalizationManager.GetString("scrollview_sorting_price"));
                _choicesSorting.Add(InternationalizationManager.GetString("scrollview_sorting_popularity"));
                _choicesSorting.Add(InternationalizationManager.GetString("scrollview_sorting_alphabet"));
            } else {
                defaultValue = InternationalizationManager.GetString("scrollview_sorting_default_order");
                _choicesSorting.Add(defaultValue);
                _choicesSorting.Add(InternationalizationManager.GetString("scrollview_sorting_buydate"));
                _choicesSorting.Add(InternationalizationManager.GetString("scrollview_sorting_never_played_first"));
                _choicesSorting.Add(InternationalizationManager.GetString("scrollview_sorting_savegames_first"));
            }

            return defaultValue;
        }

        /// <summary>
        /// Localized category names are sorted, then the all-puzzles entry is inserted at index 0
        /// so it stays first; an empty category list leaves that entry alone.
        /// </summary>
        public string UpdateCategoryChoices(List<CategoryMessage> categories) {
            _choicesCategory.Clear();

            foreach (CategoryMessage messageCategory in categories) {
                string name = PuzzleContainer.GetStringFromLocalizedStringMessages(messageCategory.names, "category");
                _choicesCategory.Add(name);
            }

            _choicesCategory.Sort();

            string defaultCategory = InternationalizationManager.GetString("scrollview_filter_all_puzzles");
            _choicesCategory.Insert(0, defaultCategory);

            return defaultCategory;
        }
    }
}
