/*
 * Computes the main menu grid in pixels from the device class and screen width, then pushes
 * positions, sizes and row and column counts into the spotlight, shop, special features and
 * my-puzzles views. A left area is always five thumbnails wide; a right area starts at three
 * columns and gains one column for each thumbnail that still fits across the screen. Shop and my
 * puzzles take the bottom of the left and right areas. The final content size is also stored in
 * the static InnerWidth and InnerHeight. Initialize caches the views' RectTransforms and must run
 * after those views exist.
 */
namespace CydeRio
{
    using UnityEngine;
    using UnityEngine.UI;
    using SolbeVan.Fenvitia.Helpa.Helpers;
    using SolbeVan.Fenvitia.Helpa.ExtensionMethods;

    public class MainMenuLayouter : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _contentFrame = null;

        private RectTransform _shop;
        private RectTransform _tutorials;
        private RectTransform _myPuzzles;

        /// <summary>
        /// Static, so other code can read the last computed content size; rewritten on every
        /// UpdateLayout.
        /// </summary>
        public static float InnerWidth;
        public static float InnerHeight;
        
        public void Initialize ()
        {
            _shop = MainMenu.Instance.ShopView.GetRectTransform ();
            _tutorials = MainMenu.Instance.SpecialFeaturesView.GetRectTransform ();
            _myPuzzles = MainMenu.Instance.MyPuzzlesView.GetRectTransform ();

            UpdateLayout ();
        }

        public void UpdateLayout ()
        {
            bool isPhone = ConfigurationManager.IsPhone;

            // iPhone X
            bool isPhoneX = false;
            // Long side over short side: on a phone, a ratio of 1.33 is treated as a tablet, 1.52
            // sets isPhoneX, and 1.78 stays a normal phone.
            float ratio = HardwareHelper.BiggestScreenDimension / HardwareHelper.SmallestScreenDimension;
            if (isPhone) {
                if (ratio < 1.49f) {
                    isPhone = false;
                } else if (ratio < 1.55f) {
                    isPhoneX = true;
                }
            }

            // Base spaces
            float spaceBetweenAreas = 20.0f; // Space between each area
            if (isPhone) {
                spaceBetweenAreas = 24.0f;

                if (isPhoneX) {
                    spaceBetweenAreas = 16.0f;
                }
            }

            // Setup view column and row for each area
            var viewColumnNumber = 3;
            var viewRowNumberNews = 2;
            var viewRowNumberTutorials = 2;
            var viewRowNumberMyPuzzles = 2;

            // Setup phone only layout diffs
            if (isPhone) {
                viewRowNumberNews = 1;
                viewRowNumberTutorials = 1;
            }

            // Base width of thumbnails / puzzles / other
            float thumbnailSpaceInPx = 32.0f;
            float thumbnailSizeInPx = 216.0f; // Tablet thumbnail size
            if (isPhone) {
                thumbnailSizeInPx = 256.0f; // Phone thumbnail size

                if (isPhoneX) {
                    thumbnailSpaceInPx = 24;
                    thumbnailSizeInPx = 250.0f;
                }
            }

            // First calculate sizes of parent areas
            float innerNewsWidth = (2 * thumbnailSpaceInPx) + (5 * thumbnailSizeInPx) + (4 * 16.0f);
            // The left area is always five thumbnails plus two outer margins and four 16 px gaps:
            // on a tablet 64 + 1080 + 64 = 1208 wide, and its height 1208 / 2.096 = 576.3, rounded
            // to 576.
            float innerNewsHeight = Mathf.Round (innerNewsWidth / 2.096f);

            int spotlightSpaceInPx = 60;
            float buttonsAreaSpaceBigSpace = 104.0f;
            float buttonsAreaSpaceSmallSpace = 24;

            if (isPhone) {
                spotlightSpaceInPx = 90;
                buttonsAreaSpaceBigSpace = 144.0f;
                buttonsAreaSpaceSmallSpace = 48;
            }

            // Tablet: 104 + 2 * 216 + 16 + 24 = 576. Phone, with one row: 144 + 256 + 0 + 48 =
            // 448.
            float buttonsAreaHeight = buttonsAreaSpaceBigSpace + viewRowNumberNews * thumbnailSizeInPx + ((viewRowNumberNews - 1) * 16.0f) + buttonsAreaSpaceSmallSpace; // 16px is space inside a grid
            
            // Tablet: 64 + 3 * 216 + 32 = 744 wide, so the container is 1208 + 20 + 744 = 1972
            // wide and 576 + 20 + 576 = 1172 high.
            float innerTutorialsWidth = (2 * thumbnailSpaceInPx) + (viewColumnNumber * thumbnailSizeInPx) + (viewColumnNumber - 1) * 16.0f; // 16px is space inside a grid
            float innerContainerWidth = innerNewsWidth + spaceBetweenAreas + innerTutorialsWidth;
            float innerContainerHeight = innerNewsHeight + spaceBetweenAreas + buttonsAreaHeight;

            var scaleFactor = GetComponent<Canvas>().scaleFactor;
            // Dividing by the canvas scale converts pixels into canvas units, the same units as
            // the sizes above.
            var currentWidthInPx = Screen.width / scaleFactor; // Get screen width in points e.g. 1024
            var puffer = 35f + 35f; // Puffer of 70px that should never been crossed

            float standardThumbnailSizeInPx = thumbnailSizeInPx + 8; // With 4px space either side of thumbnails
            // Each extra column costs 224 on a tablet (216 + 8), and 70 units of margin are kept.
            // With a canvas width of 2300: 2230 > 1972 + 224 adds a fourth column and width 2196;
            // 2230 > 2420 fails, so the loop stops.
            while ((currentWidthInPx - puffer) > (innerContainerWidth + standardThumbnailSizeInPx)) {
                // If there is enough room to fit one more puzzle in a row, do it!
                innerContainerWidth = innerContainerWidth + standardThumbnailSizeInPx;
                viewColumnNumber++;
                innerTutorialsWidth = innerTutorialsWidth + standardThumbnailSizeInPx;
            }

            // 32 extra units are added to both dimensions of the frame around the content.
            _contentFrame.sizeDelta = new Vector2 (innerContainerWidth + 32, innerContainerHeight + 32);

            // Due to the wider layout, if the column width is equal or greater to the overall screen width - we need to reallocate the view rows
            if (!isPhone && viewColumnNumber >= 4) {
                viewRowNumberTutorials = 1;
                viewRowNumberMyPuzzles = 3;
            }

            // Now calculate the new rows using this updated information
            float defaultMenuInnerHeight = buttonsAreaSpaceBigSpace + viewRowNumberMyPuzzles * thumbnailSizeInPx + ((viewRowNumberMyPuzzles - 1) * 16.0f) + buttonsAreaSpaceSmallSpace; // 16px is space inside a grid

            InnerWidth = innerContainerWidth;
            InnerHeight = innerContainerHeight;

            // Reposition and resize of MainMenu areas
            var tutorialsPositionX = innerContainerWidth - innerTutorialsWidth;
            // The right area gets whatever my puzzles leaves. Tablet with 2 my-puzzles rows: 104 +
            // 432 + 16 + 24 = 576, so the tutorials height is 1172 - 20 - 576 = 576; with 3 rows:
            // 104 + 648 + 32 + 24 = 808, leaving 1172 - 20 - 808 = 344.
            var tutorialsHeight = innerContainerHeight - spaceBetweenAreas - defaultMenuInnerHeight;

            SetPosition (_tutorials, tutorialsPositionX, 0);
            // This must stay above MyPuzzlesView.SetInitialLayout, which reads
            // _tutorials.sizeDelta.y for its vertical offset.
            SetSize (_tutorials, innerTutorialsWidth, tutorialsHeight);
            ConfigureGrid (_tutorials, viewRowNumberTutorials, thumbnailSizeInPx);

            // Update tutorials horizontal spacing
            var specialViewColumnNumber = viewColumnNumber * viewRowNumberTutorials;
            // Passes columns times tutorial rows, e.g. 3 * 2 = 6 on a default tablet.
            MainMenu.Instance.SpecialFeaturesView.UpdateLayout (isPhone, specialViewColumnNumber);

            // Reposition puzzle buttons
            float myPuzzlesButtonsPosition = -(buttonsAreaSpaceBigSpace + 46.0f);
            // Both sort and category bars sit 46 units below the top space: -(104 + 46) = -150 on
            // a tablet, -190 on a phone.
            var sortAndCategory = MainMenu.Instance.ShopView.SortingAndCategoryView;
            RectTransformHelper.SetAnchoredPositionY (sortAndCategory, myPuzzlesButtonsPosition);
            sortAndCategory = MainMenu.Instance.MyPuzzlesView.SortingAndCategoryView;
            RectTransformHelper.SetAnchoredPositionY (sortAndCategory, myPuzzlesButtonsPosition);

            // Reposition and resize for my puzzle / shop area
		    
            var shopPositionY = (innerContainerHeight - buttonsAreaHeight);
		    // Set shop minimized layout
            MainMenu.Instance.ShopView.SetInitialLayout (0.0f, -shopPositionY, innerNewsWidth, buttonsAreaHeight, spotlightSpaceInPx, buttonsAreaSpaceBigSpace, 5, viewRowNumberNews);
		    // Set shop full screen layout
            var maximumMainMenuRow = viewRowNumberMyPuzzles + viewRowNumberTutorials;
            // The shop's minimized position is y = -(1172 - 576) = -596 on a default tablet, so
            // its bottom meets the container bottom. Maximized views span both right-hand rows and
            // 5 + columns, e.g. 2 + 2 rows and 8 columns.
            var maximumMainMenuColumn = 5 + viewColumnNumber;
            MainMenu.Instance.ShopView.SetMaximizedLayout (maximumMainMenuRow, maximumMainMenuColumn, innerContainerWidth, innerContainerHeight, buttonsAreaSpaceBigSpace + 100);
            // Thumbnails are built only after both shop layouts are set, so they use the sizes
            // computed above.
            MainMenu.Instance.ShopView.InitializeThumbnails (true);
            ConfigureGrid (_shop, viewRowNumberNews, thumbnailSizeInPx);
            
            float myPuzzlesInnerWidth = innerTutorialsWidth;
            float myPuzzlesInnerHeight = defaultMenuInnerHeight;
		    // Set myPuzzles minimized layout
            MainMenu.Instance.MyPuzzlesView.SetInitialLayout (tutorialsPositionX, -_tutorials.sizeDelta.y - spaceBetweenAreas, myPuzzlesInnerWidth, myPuzzlesInnerHeight, spotlightSpaceInPx, buttonsAreaSpaceBigSpace, viewColumnNumber, viewRowNumberMyPuzzles);
		    // Set myPuzzles full screen layout
            MainMenu.Instance.MyPuzzlesView.SetMaximizedLayout (maximumMainMenuRow, maximumMainMenuColumn, innerContainerWidth, innerContainerHeight, buttonsAreaSpaceBigSpace + 100);
            MainMenu.Instance.MyPuzzlesView.InitializeThumbnails (true);
            ConfigureGrid (_myPuzzles, viewRowNumberMyPuzzles, thumbnailSizeInPx);

            // Spotlight and news
            var spotlight = MainMenu.Instance.SpotlightView;
            spotlight.SetSize (innerNewsWidth, innerNewsHeight);

            // The white border below the offer is exactly spaceBetweenAreas high and sits that far
            // down, filling the gap under it.
            RectTransformHelper.SetAnchoredPositionY (spotlight.OfferView.WhiteBottomBorderImage, -spaceBetweenAreas);
            RectTransformHelper.SetSizeDeltaHeight (spotlight.OfferView.WhiteBottomBorderImage, spaceBetweenAreas);

            SetPosition (spotlight.OfferView.GetRectTransform (), tutorialsPositionX, 0);
            SetSize (spotlight.OfferView.GetRectTransform (), innerTutorialsWidth, innerNewsHeight);
		    
            var maximumSpotLightColumn = 5 + viewColumnNumber;
            // The spotlight thumbnail strip spans the full container width with 5 + columns cells,
            // unlike the shop, which uses only the left area width and 5.
            spotlight.ThumbnailView.SetInitialLayout (0, -shopPositionY, innerContainerWidth, buttonsAreaHeight, spotlightSpaceInPx, buttonsAreaSpaceBigSpace, maximumSpotLightColumn, viewRowNumberNews);
            spotlight.ThumbnailView.InitializeThumbnails (false);
            ConfigureGrid (spotlight.ThumbnailView.GetRectTransform (), viewRowNumberNews, thumbnailSizeInPx);
        }

        private void SetPosition (RectTransform rect, float x, float y)
        {
            // Y is negated so callers pass downward distances as positive numbers.
            rect.anchoredPosition = new Vector2 (x, -y);
        }

        private void SetSize (RectTransform rect, float width, float height)
        {
            rect.sizeDelta = new Vector2 (width, height);
        }

        private void ConfigureGrid (RectTransform rect, int rows, float cellSize)
        {
            ConfigureGrid (rect, rows, new Vector2 (cellSize, cellSize));
        }

        private void ConfigureGrid (RectTransform rect, int rows, Vector2 cellSize)
        {
            // Without includeInactive, GetComponentsInChildren returns only grids on active
            // objects, and each of them gets the same constraint count and square cell size.
            foreach (var grid in rect.GetComponentsInChildren<GridLayoutGroup> ()) {
                grid.constraintCount = rows;
                grid.cellSize = cellSize;
            }
        }
    }
}
