/*
 * Runs a horizontally paging thumbnail strip that shows any number of logical pages with only
 * three recycled page views. It can switch between a small initial layout and a full-screen
 * maximized layout. Initialize wires the button, scroll listener and pages, and must come before
 * SetInitialLayout. SetMaximizedLayout must come before InitializeThumbnails, which builds the
 * cell pool. ShowPuzzles then supplies the data and recomputes the page count. Expanding or
 * contracting runs a fade, move and resize animation, then rebuilds the cells for the target
 * layout. State stays Animating throughout and input is blocked until it ends.
 */
using System.Collections;
using System.Collections.Generic;
using SolbeVan.Fenvitia.Helpa;
using SolbeVan.Fenvitia.Helpa.ExtensionMethods;
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Action = System.Action;

namespace CydeRio
{
	public struct ThumbnailScrollViewLayout
	{
		public Rect Rect;
		/// <summary>
		/// Height left for the thumbnail grid after the title row is taken from the layout's
		/// height.
		/// </summary>
		public float PageHeight { get { return Rect.height - TitleHeight; } }
		public float TitleHeight;
		public int Columns;
		public int Rows;
	}

	public class ThumbnailScrollView : AbstractPagingView
	{
		[SerializeField]
		public ThumbnailScrollViewType Type;

		[SerializeField]
		private Material _opaqueMaterial;

		[SerializeField]
		private Text _title;
		public Text Title { get { return _title; } }

		[SerializeField]
		private Button _expandContractButton;
		public Button ExpandContractButton { get { return _expandContractButton; } }

		[SerializeField]
		public SortingAndCategoryView SortingAndCategoryView;

		[SerializeField]
		private CanvasGroup _canvasGroupScrollRect;
		[SerializeField]
		private RectTransform _thumbnails;
		
		private RectTransform _rectTransform;

		private ThumbnailScrollViewLayout _initialLayout = new ThumbnailScrollViewLayout();
		public ThumbnailScrollViewLayout InitialLayout { get { return _initialLayout; }}

		private ThumbnailScrollViewLayout _maximizedLayout = new ThumbnailScrollViewLayout();

		public List<PuzzleContainer> Puzzles { get; set; }
		public List<ThumbnailItemView> ThumbnailPool { get; set; }

		public ThumbnailScrollViewState State;

		/// <summary>
		/// The three page views start at logical pages 0, 1 and 2, so the middle index starts at 1.
		/// The visible index is reset to -1 whenever content changes, so the next Ken Burns update
		/// always applies.
		/// </summary>
		private int _totalPages = 3;
		private float _pageWidth = -1;
		private int _currentMiddlePageIndex = 1;
		private int _currentVisibilePageIndex = 0;

		public void Initialize()
		{
			ThumbnailPool = new List<ThumbnailItemView>();

			InitializePaging();

			_rectTransform = this.GetRectTransform();

			if (Type == ThumbnailScrollViewType.MyPuzzles)
			{
				MainMenu.Connect(_expandContractButton, OnTappedExpandContractButton, false, TutorialCommand.MyPuzzlesOnExpand);
			}
			else if (Type == ThumbnailScrollViewType.Shop)
			{
				MainMenu.Connect(_expandContractButton, OnTappedExpandContractButton, false, TutorialCommand.ShopOnExpand);
			}

			_scrollRect.onValueChanged.AddListener((normalizedPosition) =>
			{
				UpdatePageVisibility();
			});

			foreach (ThumbnailPageView page in _pages)
			{
				page.Initialize(this);
			}

			if (SortingAndCategoryView != null)
			{
				SortingAndCategoryView.Initialize(Type);
			}
		}

		public void SetInitialLayout(float x, float y, float width, float height, int fontSize, float titleHeight, int columns, int rows)
		{
			_initialLayout.Rect = new Rect(x, y, width, height);
			_initialLayout.TitleHeight = titleHeight;
			_initialLayout.Columns = columns;
			_initialLayout.Rows = rows;

			_rectTransform.anchoredPosition = _initialLayout.Rect.position;
			_rectTransform.sizeDelta = _initialLayout.Rect.size;

			_title.fontSize = fontSize;
			_title.rectTransform.sizeDelta = new Vector2(_title.rectTransform.sizeDelta.x, titleHeight);

			// Pulls the top edge of the thumbnail area down by the title height so the grid sits
			// below the title.
			_thumbnails.offsetMax = new Vector2(_thumbnails.offsetMax.x, -titleHeight);
		}

		public void SetMaximizedLayout(int rows, int columns, float width, float height, float titleHeight)
		{
			_maximizedLayout.Rect = new Rect(0, 0, width, height);
			_maximizedLayout.TitleHeight = titleHeight;
			_maximizedLayout.Columns = columns;
			_maximizedLayout.Rows = rows;
		}

		/// <summary>
		/// With createPool the pages are first filled using the maximized layout, so enough cells
		/// are created for the larger grid. CreateThumbnails then returns them all to the pool and
		/// refills for the initial layout. Example: 4x5 maximized and 2x3 initial create 60 cells,
		/// keeping 18 in the pages and 42 in the pool.
		/// </summary>
		public void InitializeThumbnails(bool createPool)
		{
			if (createPool)
			{
				ThumbnailScrollViewLayout layout = GetLayout(true);

				_pageWidth = layout.Rect.width;
				Vector3 pageSize = new Vector2(_pageWidth, layout.PageHeight);
				foreach (ThumbnailPageView page in _pages)
				{
					page.CreateThumbnailPage(pageSize, layout.Rows, layout.Columns);
				}
			}
			CreateThumbnails();
		}

		private ThumbnailScrollViewLayout GetLayout(bool maximized)
		{
			if (maximized)
			{
				return _maximizedLayout;
			}

			return _initialLayout;
		}

		private void CreateThumbnails(bool maximized = false)
		{
			// All pages are emptied before any is refilled, so the whole pool is available when
			// the new layout takes cells.
			foreach (ThumbnailPageView page in _pages)
			{
				page.DestroyThumbnailPage();
			}

			ThumbnailScrollViewLayout layout = GetLayout(maximized);

			// The page width is taken from the layout being built and is then used for content
			// width, page positions and paging.
			_pageWidth = layout.Rect.width;
			Vector3 pageSize = new Vector2(_pageWidth, layout.PageHeight);
			foreach (ThumbnailPageView page in _pages)
			{
				page.CreateThumbnailPage(pageSize, layout.Rows, layout.Columns);
			}

			UpdateScrollRectContent(maximized);
		}

		/// <summary>
		/// Each container gets a reference to the shared list it is part of, then the strip is laid
		/// out for its current state; while Animating, the initial layout is used.
		/// </summary>
		public void ShowPuzzles(List<ProtoDataModel.PuzzleMessage> puzzleMessages)
		{
			Puzzles = new List<PuzzleContainer>();
			foreach (ProtoDataModel.PuzzleMessage puzzleMessage in puzzleMessages)
			{
				PuzzleContainer puzzle = new PuzzleContainer(puzzleMessage);
				puzzle.LoadLocalData();
				puzzle.PuzzleContainerList = Puzzles;
				Puzzles.Add(puzzle);
			}
			UpdateScrollRectContent(State == ThumbnailScrollViewState.Maximized);
		}

		private void UpdateScrollRectContent(bool maximized)
		{
			ThumbnailScrollViewLayout layout = GetLayout(maximized);
			float count = 0;
			if (Puzzles != null)
			{
				count = Puzzles.Count;
				// Page count is the puzzle count divided by cells per page, rounded up and at
				// least 1. Example: 13 puzzles at 6 per page gives 2.17, so 3 pages; 0 puzzles or
				// a null list gives 1.
				float totalThumbnailsPerPage = layout.Rows*layout.Columns;
				float pages = count/totalThumbnailsPerPage;
				_totalPages = Mathf.CeilToInt(pages);
				_totalPages = Mathf.Max(1, _totalPages);
			}
			else
			{
				_totalPages = 1;
			}

			// The scroll rect is moved down by half the title height so it is centred in the area
			// below the title.
			RectTransformHelper.SetAnchoredPositionY(_scrollRect, -layout.TitleHeight/2);
			float width = _totalPages*_pageWidth;
			_scrollRect.content.sizeDelta = new Vector2(width, layout.PageHeight);
			_scrollRect.content.anchoredPosition = Vector2.zero;

			// Scrolling is reset to the start, so the three page views are put back on logical
			// pages 0 to 2 and reloaded by force, since their page numbers may match while the
			// puzzles changed.
			for (int i = 0; i < 3; i++)
			{
				ThumbnailPageView page = _pages[i];
				page.RectTransform.anchoredPosition = new Vector2(i*_pageWidth, 0);
				page.LoadThumbnails(i, true);
			}

			_currentVisibilePageIndex = -1;
			EnableKenBurns(0);
		}

		/// <summary>
		/// Returns true when the back button was used here: a visible sort or category popover is
		/// closed first, otherwise the maximized view is contracted. In any other state it returns
		/// false and does nothing.
		/// </summary>
		public bool CloseByBackButton()
		{
			if (State == ThumbnailScrollViewState.Maximized)
			{
				if (this.SortingAndCategoryView != null && this.SortingAndCategoryView.PopoverSelectionView.IsVisible)
					this.SortingAndCategoryView.PopoverSelectionView.SetVisible(false, true);
				else
					SetVisibilityState(false);
				return true;
			}

			return false;
		}


		private void OnTappedExpandContractButton()
		{
			if (State == ThumbnailScrollViewState.Animating)
			{
				return;
			}

			// Taps during the animation are ignored; otherwise the tap maximizes from Initial and
			// contracts from Maximized.
			bool maximize = State == ThumbnailScrollViewState.Initial;
			SetVisibilityState(maximize);
		}

		private void SetVisibilityState(bool maximize)
		{
			// Input is blocked and scrolling disabled until the fade-in in
			// OnCompletedExpandContractAnimation finishes.
			State = ThumbnailScrollViewState.Animating;

			InteractionSpacer.Block = true;
			_scrollRect.enabled = false;

			if (maximize)
			{
                AudioPlayer.PlaySound("PanelShow");
				// While maximizing, the opaque material is removed and the view is moved in front
				// of its siblings; contracting shows the other views again first and restores the
				// material only at the end.
				GetComponent<Image>().material = null;
				_rectTransform.SetAsLastSibling();
			}
			else
			{
                AudioPlayer.PlaySound("PanelHide");
				MainMenu.Instance.SetAllViewsVisibleExcept(visible: true, view: null);
			}

			ThumbnailScrollViewLayout fromLayout = GetLayout(!maximize);
			ThumbnailScrollViewLayout toLayout = GetLayout(maximize);

			if (!maximize && (SortingAndCategoryView != null))
			{
				SortingAndCategoryView.SetVisible(false, true);
			}

			// The steps are sequential: fade the grid out for 0.3 s, then move and resize the
			// panel together for 0.3 s, then rebuild in the coroutine.
			LeanTween.alphaCanvas(_canvasGroupScrollRect, 0, 0.3f).setOnComplete(() =>
			{
				LeanTween.move(_rectTransform, toLayout.Rect.position, 0.3f);
				LeanTween.value(gameObject, fromLayout.Rect.size, toLayout.Rect.size, 0.3f).setOnUpdateVector2((size) => { _rectTransform.sizeDelta = size;}).setOnComplete(
					() =>
					{
						StartCoroutine(OnCompletedExpandContractAnimation(maximize));
					});
			});
		}

		private IEnumerator OnCompletedExpandContractAnimation(bool maximize)
		{
			// Waits one frame before hiding the other views and rebuilding the cells for the new
			// layout, then another frame before showing the sorting view and fading back in.
			yield return null;

			if (maximize)
			{
				MainMenu.Instance.SetAllViewsVisibleExcept(visible: false, view: this);
			}

			CreateThumbnails(maximize);

			yield return null;

			if (maximize && (SortingAndCategoryView != null))
			{
				SortingAndCategoryView.SetVisible(true, true);
			}

			Image expandContractImage = _expandContractButton.GetComponent<Image>();

			string expandContractSpriteID = "button_expand";
			if (maximize)
			{
				expandContractSpriteID = "button_contract";
			}

			expandContractImage.sprite = MainMenu.Instance.SerializedAssets.GetSprite(expandContractSpriteID);

			// State, scrolling, the tutorial signal and the input block change only after the
			// fade-in completes, so a second tap cannot start during any step.
			LeanTween.alphaCanvas(_canvasGroupScrollRect, 1, 0.3f).setOnComplete(() =>
			{
				_scrollRect.enabled = true;
				if (maximize)
				{
					State = ThumbnailScrollViewState.Maximized;
				}
				else
				{
					State = ThumbnailScrollViewState.Initial;
					GetComponent<Image>().material = _opaqueMaterial;
				}

				if (Type == ThumbnailScrollViewType.MyPuzzles)
				{
					TutorialManager.SignalPerformedCommand(TutorialCommand.MyPuzzlesOnExpand);
				}
				else if (Type == ThumbnailScrollViewType.Shop)
				{
					TutorialManager.SignalPerformedCommand(TutorialCommand.ShopOnExpand);
				}

				InteractionSpacer.Block = false;
			});
		}

		protected override void OnStartedScrolling()
		{
		}

		protected override void OnPagingTo(int direction, float targetX)
		{
			// The target is snapped to a multiple of the page width and clamped between the last
			// page and the first. Example: width 800 with 3 pages gives a range of -1600 to 0, so
			// a target of -2400 becomes -1600.
			float minX = -_pageWidth*(_totalPages - 1);
			float maxX = 0;

			targetX = MathHelper.RoundToMultiple(targetX, _pageWidth);
			targetX = Mathf.Clamp(targetX, minX, maxX);

			// Direction 0 scrolls back to the same page without the swipe sound.
			if (direction != 0)
				AudioPlayer.PlaySound("TouchSwipe");

			ScrollTo(direction, targetX);
		}

		protected override void OnPagingCompleted(int direction)
		{
			UpdatePageVisibility();

			_scrollRect.enabled = true;
			// Direction 1 signals paging left and -1 signals paging right to the tutorial.
			if (direction == 1)
			{
				TutorialManager.SignalPerformedCommand(TutorialCommand.ScrollViewPagingLeft);
			}
			else if (direction == -1)
			{
				TutorialManager.SignalPerformedCommand(TutorialCommand.ScrollViewPagingRight);
			}
		}

		[SerializeField]
		private ThumbnailPageView[] _pages;

		public ThumbnailPageView[] Pages { get { return _pages; } }

		/// <summary>
		/// Returns null before any page has cells.
		/// </summary>
		public ThumbnailItemView GetFirstThumbnailItemView()
		{
			ThumbnailPageView pageView = Pages[0];
			if (pageView.ThumbnailItemViews.Count > 0)
			{
				return pageView.ThumbnailItemViews[0];
			}

			return null;
		}

		/// <summary>
		/// With fewer than 3 pages, the three page views already cover everything, so no recycling
		/// is needed; the Ken Burns animation still follows the visible page.
		/// </summary>
		private void UpdatePageVisibility()
		{
			if (_totalPages < 3)
			{
				EnableKenBurns(Mathf.RoundToInt(-_scrollRect.content.anchoredPosition.x/_pageWidth));
				return;
			}

			// The logical page comes from the content offset. The middle view index is clamped to
			// 1 through the total minus 2, so the three views never pass the first or last page.
			float x = -_scrollRect.content.anchoredPosition.x;
			float page = x/_pageWidth;

			int middlePageIndex = Mathf.RoundToInt(page);

			int currentPageIndex = Mathf.Clamp(middlePageIndex, 1, _totalPages - 2);
			if (_currentMiddlePageIndex != currentPageIndex)
			{
				_currentMiddlePageIndex = currentPageIndex;
				for (int i = -1; i <= 1; i++)
				{
					int pageIndex = _currentMiddlePageIndex + i;
					// The view for logical page p is always slot p % 3. When the middle moves by
					// one, only one view changes page, and the others skip reloading because their
					// CurrentPage already matches. Example: 5 pages, width 800, offset 2500 gives
					// 3.125, so middle 3 shows pages 2, 3 and 4 in slots 2, 0 and 1, and slot 0
					// moves to x 2400.
					int index = (_currentMiddlePageIndex + i)%3;
					ThumbnailPageView pageView = _pages[index];
					pageView.RectTransform.anchoredPosition = new Vector2(pageIndex*_pageWidth, 0);
					pageView.LoadThumbnails(pageIndex);
				}
			}
			// Ken Burns follows the unclamped rounded page, so it tracks the page actually in view
			// even near the ends.
			EnableKenBurns(middlePageIndex);
		}


		// This method seems a bit crazy, however the KenBurnsCounter is static and we want 
		// only a limited number of pages active
		// also the active page must be updated accordingly 
		private void EnableKenBurns(int currentVisibilePageIndex)
		{
			// Acts only when the visible page changes. The page view showing that logical page
			// gets Ken Burns enabled and all other page views get it disabled.
			if (currentVisibilePageIndex != _currentVisibilePageIndex)
			{
				_currentVisibilePageIndex = currentVisibilePageIndex;
				foreach (ThumbnailPageView page in _pages)
				{
					page.EnableKenBurns(page.CurrentPage == _currentVisibilePageIndex);
				}
			}
		}
	}
}
