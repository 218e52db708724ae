/*
 * Shows one page of the scroll view as a grid of thumbnail cells and maps a logical page number to
 * a slice of the scroll view's puzzle list. CreateThumbnailPage fills the grid, taking cells from
 * the scroll view's shared pool first. DestroyThumbnailPage returns all cells to that pool.
 * LoadThumbnails and UpdateThumbnails then push the puzzles for the current page into the cells.
 */
using System.Collections.Generic;
using SolbeVan.Fenvitia.Helpa;
using SolbeVan.Fenvitia.Helpa.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
	public class ThumbnailPageView : MonoBehaviour
	{
		private ThumbnailScrollView _scrollView;

		public RectTransform RectTransform;
		public GridLayoutGroup GridLayoutGroup;

		/// <summary>
		/// Starts at a value no real page has, so the first LoadThumbnails call always loads.
		/// </summary>
		public int CurrentPage = -999;
		private int _numberOfThumbnailsPerPage;
		private List<ThumbnailItemView> _thumbnailItemViews = new List<ThumbnailItemView>();

		public List<ThumbnailItemView> ThumbnailItemViews
		{
			get { return _thumbnailItemViews; }
		}

		public void Initialize(ThumbnailScrollView scrollView)
		{
			_scrollView = scrollView;
			RectTransform = transform as RectTransform;
			GridLayoutGroup = GetComponent<GridLayoutGroup>();
		}

		/// <summary>
		/// Rows are used as the grid's constraint count, and rows times columns cells are attached.
		/// Example: 2 rows and 3 columns take 6 cells, from the front of the pool while it lasts
		/// and newly created after that.
		/// </summary>
		public void CreateThumbnailPage(Vector3 pageSize, int rows, int columns)
		{
			RectTransform.sizeDelta = pageSize;

			GridLayoutGroup.constraintCount = rows;
			_numberOfThumbnailsPerPage = rows * columns;
			for (int i = 0; i < _numberOfThumbnailsPerPage; i++)
			{
				ThumbnailItemView view = null;

				if (_scrollView.ThumbnailPool.Count > 0)
				{
					view = _scrollView.ThumbnailPool[0];
					_scrollView.ThumbnailPool.RemoveAt(0);

					// A pooled cell is reparented, reactivated and moved to the end so the grid
					// lays it out after the cells already added.
					view.transform.SetParent(RectTransform.transform, false);
					view.gameObject.SetActive(true);
					view.transform.SetAsLastSibling();
				}
				else
				{
					view = ThumbnailItemView.Create(RectTransform.transform, _scrollView);
				}

				_thumbnailItemViews.Add(view);
			}
		}

		/// <summary>
		/// Switches off each cell's Ken Burns tween before hiding it in the pool, so pooled cells
		/// keep no animation running.
		/// </summary>
		public void DestroyThumbnailPage()
		{
			foreach (ThumbnailItemView thumbnailItemView in _thumbnailItemViews)
			{
				thumbnailItemView.EnableKenBurns(false);
				_scrollView.ThumbnailPool.Add(thumbnailItemView);
				thumbnailItemView.gameObject.SetActive(false);
			}

			_thumbnailItemViews.Clear();
		}

		/// <summary>
		/// Unless forced, reloading the page already shown is skipped; the scroll view uses this so
		/// that only the recycled page reloads while scrolling.
		/// </summary>
		public void LoadThumbnails(int page, bool force = false)
		{
			if (page == CurrentPage && !force)
			{
				return;
			}

			CurrentPage = page;

			UpdateThumbnails();
		}

		public void UpdateThumbnails()
		{
			List<PuzzleContainer> puzzles = _scrollView.Puzzles;
			if (puzzles == null)
			{
				return;
			}

			// The page is hidden once its first slot lies past the end of the list, except page 0,
			// which stays visible even with no puzzles. Example: 6 cells per page and 10 puzzles:
			// page 1 starts at 6 and fills slots 6 to 9 with 2 empty cells, page 2 starts at 12
			// and is hidden.
			int itemOffset = CurrentPage*_numberOfThumbnailsPerPage;
			gameObject.SetActive((itemOffset < puzzles.Count) || (CurrentPage == 0));

			for (int i = 0; i < _thumbnailItemViews.Count; i++)
			{
				ThumbnailItemView thumbnailItemView = _thumbnailItemViews[i];
				PuzzleContainer puzzle = null;

				int itemIndex = itemOffset + i;
				if (itemIndex < puzzles.Count)
				{
					puzzle = puzzles[itemIndex];
				}
				// Slots past the end get null, which clears the cell.
				thumbnailItemView.ShowPuzzleMessage(puzzle);
			}
		}

		public void EnableKenBurns(bool enable)
		{
			foreach (var thumbnailItemView in _thumbnailItemViews)
			{
				thumbnailItemView.EnableKenBurns(enable);
			}
		}
	}
}
