/*
 * Builds and refreshes one puzzle thumbnail cell: a raw image with a Ken Burns animation, a button
 * that opens the detail view, and corner wraps or overlays that depend on the owning scroll view's
 * type. Initialize creates only the overlays that type needs, so the fields for other types stay
 * null. ShowPuzzleMessage is called for every slot of a page, with null for empty slots, to toggle
 * those overlays before passing the puzzle to LoadPuzzleContainer. EnableKenBurns then randomly
 * switches the animation on for filled cells. Instances come from Create and are pooled and reused
 * by the page views, so each refresh must set every overlay it shows.
 */
using SolbeVan.Fenvitia.Helpa;
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Action = System.Action;

namespace CydeRio
{
	public class ThumbnailItemView : AbstractImageView
	{
		private ThumbnailScrollView _scrollView;
		/// <summary>
		/// Tint given to the image whenever the cell holds no puzzle, both at creation and when
		/// ShowPuzzleMessage gets null.
		/// </summary>
		private static Color COLOR_EMPTY = ColorHelper.CreateGray(0f, 0.1f);

		private RawImageKenBurns _kenBurns;

		private Button _button;

		/// <summary>
		/// Only the overlays that match the scroll view type are created in Initialize; the others
		/// stay null, which is why HideThumbnailItemOverlay checks for null.
		/// </summary>
		private ThumbnailItemOverlay _wrapNew;
		private ThumbnailItemOverlay _wrapFreeOrDiscount;
		private ThumbnailItemOverlay _overlaySaveGame;
		private ThumbnailItemOverlay _overlayStars;
		private ThumbnailItemOverlay _overlayAlreadyBought;

		private void Initialize(ThumbnailScrollView scrollview)
		{
			_scrollView = scrollview;
			// The RawImage is added before the base Initialize() runs and before Image is first
			// used here.
			gameObject.AddComponent<RawImage>();
			Initialize();
			Image.color = COLOR_EMPTY;

			_kenBurns = gameObject.AddComponent<RawImageKenBurns>();
			_kenBurns.Initialize(Image);

			_button = gameObject.AddComponent<Button>();
			_button.transition = Selectable.Transition.None;

			// Chosen once per cell from the scroll view type and captured by the click handler
			// below, so the same command is passed when connecting and when opening the detail
			// view; other types keep None.
			TutorialCommand tutorialCommand = TutorialCommand.None;

			if (scrollview.Type == ThumbnailScrollViewType.MyPuzzles)
			{
				tutorialCommand = TutorialCommand.MyPuzzlesOnShowPuzzle;
			}
			else if (scrollview.Type == ThumbnailScrollViewType.Shop)
			{
				tutorialCommand = TutorialCommand.ShopOnShowPuzzle;
			}

			MainMenu.Connect(_button, () =>
			{
				// Empty slots, whose PuzzleContainer was cleared by ShowPuzzleMessage(null), keep
				// their button but ignore taps.
				if (PuzzleContainer == null)
				{
					return;
				}

				AudioPlayer.PlaySound("PreviewShow");
				MainMenu.Instance.DetailView.Show(this, PuzzleContainer, tutorialCommand);
			}, false, tutorialCommand);

			// The free-or-discount wrap exists only in the shop, the new wrap in every type except
			// spotlight content, the stars and save-game overlays only in my puzzles, and the
			// bought stripe only in spotlight content.
			if (_scrollView.Type == ThumbnailScrollViewType.Shop)
			{
				_wrapFreeOrDiscount = CreateWrap("WrapFreeOrDiscount", true);
			}

			if (_scrollView.Type != ThumbnailScrollViewType.SpotlightContent)
			{
				_wrapNew = CreateWrap("WrapNew", false);
			}

			if (_scrollView.Type == ThumbnailScrollViewType.MyPuzzles)
			{
				_overlayStars = CreateOverlay("OverlayStars", true);
				_overlaySaveGame = CreateOverlay("OverlaySaveGame", false);
			}

			if (_scrollView.Type == ThumbnailScrollViewType.SpotlightContent)
			{
				_overlayAlreadyBought = CreateStripeOverlay("OverlayAlreadyBought");
			}

			LoadingErrorImage = UIHelper.CreateImage(transform, "BrokenImage");
			LoadingErrorImage.sprite = MainMenu.Instance.SerializedAssets.GetSprite("broken_puzzle");
			// Sized to the sprite's own texture rectangle and hidden until needed.
			LoadingErrorImage.rectTransform.sizeDelta = LoadingErrorImage.sprite.textureRect.size;
			LoadingErrorImage.gameObject.SetActive(false);
		}

		/// <summary>
		/// True gives the top-left corner (0,1), false the bottom-right corner (1,0); used both as
		/// pivot and as anchor.
		/// </summary>
		private Vector2 CreateAnchor(bool topLeft)
		{
			return topLeft ? new Vector2(0, 1) : new Vector2(1, 0);
		}

		/// <summary>
		/// Both wraps use the same top-left wrap sprite; the free flag picks the corner, so the new
		/// wrap is placed bottom-right and turned 180 degrees to fit that corner.
		/// </summary>
		private ThumbnailItemOverlay CreateWrap(string namePrefix, bool free)
		{
			Image image = UIHelper.CreateImage(transform, namePrefix);
			Vector2 anchor = CreateAnchor(free);
			if (free)
			{
				image.rectTransform.anchoredPosition = new Vector2(-10, 10);
				image.color = Color.white;
			}
			else
			{
				// Offset that lines the rotated sprite up in the bottom-right corner; it sits 126
				// units wide, same as the free wrap.
				image.rectTransform.anchoredPosition = new Vector2(-116, 116);
				image.rectTransform.localRotation = Quaternion.Euler(0, 0, 180);
				image.color = ColorHelper.CreateColor(21, 65, 128);
			}
			image.rectTransform.sizeDelta = new Vector2(126, 126);
			UIHelper.SetPivotAndAnchor(image, anchor);

			image.sprite = MainMenu.Instance.SerializedAssets.GetSprite("overlay_wrap_top_left");

			Text text = UIHelper.CreateText(image, namePrefix + "Text", 36);
			text.rectTransform.anchoredPosition = new Vector2(-20, 20);
			text.rectTransform.sizeDelta = new Vector2(100, 50);

			// The text is turned 45 degrees to run along the wrap's diagonal, or 225 (45 plus the
			// sprite's 180) for the rotated new wrap. The free wrap starts blank because
			// ShowPuzzleMessage fills in either the free label or the discount.
			if (free)
			{
				text.text = string.Empty;
				text.rectTransform.localRotation = Quaternion.Euler(0, 0, 45);
			}
			else
			{
				text.text = InternationalizationManager.GetString("cell_new");
				text.rectTransform.localRotation = Quaternion.Euler(0, 0, 225);
			}

			return new ThumbnailItemOverlay(image, text);
		}

		/// <summary>
		/// Makes a translucent green badge with an icon; stars is true for the rating badge in the
		/// top-left corner with a number label, false for the smaller save-game badge in the
		/// bottom-right with no label.
		/// </summary>
		private ThumbnailItemOverlay CreateOverlay(string namePrefix, bool stars)
		{
			Image overlay = UIHelper.CreateImage(transform, namePrefix);
			overlay.sprite = MainMenu.Instance.SerializedAssets.GetSprite("white");
			overlay.color = ColorHelper.CreateColor(79, 158, 5, 204);
			overlay.rectTransform.anchoredPosition = new Vector2(0, -8);

			if (stars)
			{
				overlay.rectTransform.anchoredPosition = new Vector2(0, -8);
				overlay.rectTransform.sizeDelta = new Vector2(98, 48);
			}
			else
			{
				overlay.rectTransform.sizeDelta = new Vector2(68, 48);
				overlay.rectTransform.anchoredPosition = new Vector2(0, 8);
			}

			Vector2 anchor = CreateAnchor(stars);
			UIHelper.SetPivotAndAnchor(overlay, anchor);

			GameObject icon = new GameObject(namePrefix + "Icon");
			icon.transform.SetParent(overlay.transform, false);
			Image image = icon.AddComponent<Image>();

			if (stars)
			{
				image.sprite = MainMenu.Instance.SerializedAssets.GetSprite("overlay_star_white");
				image.rectTransform.anchoredPosition = new Vector2(-20, 0);
				image.rectTransform.sizeDelta = new Vector2(40, 40);
			}
			else
			{
				image.sprite = MainMenu.Instance.SerializedAssets.GetSprite("overlay_savegame");
				image.rectTransform.anchoredPosition = new Vector2(0, 2);
				image.rectTransform.sizeDelta = new Vector2(44, 30);
			}

			// Only the stars badge gets a text; its value is overwritten with the real rating each
			// time ShowPuzzleMessage shows it.
			if (stars)
			{
				Text text = UIHelper.CreateText(overlay, namePrefix + "Text", 36);
				text.rectTransform.anchoredPosition = new Vector2(20, 0);
				text.rectTransform.sizeDelta = new Vector2(50, 50);
				text.text = "28";

				return new ThumbnailItemOverlay(overlay, text);
			}

			return new ThumbnailItemOverlay(overlay, null);
		}

		/// <summary>
		/// Stretches a full-width orange stripe along the bottom edge, 56 high and raised 16 from
		/// the bottom, labelled with the bought string and a check mark.
		/// </summary>
		private ThumbnailItemOverlay CreateStripeOverlay(string namePrefix)
		{
			Image overlay = UIHelper.CreateImage(transform, namePrefix);
			overlay.color = ColorHelper.CreateColor(228, 142, 43, 220);
			overlay.rectTransform.anchorMin = Vector2.zero;
			overlay.rectTransform.anchorMax = new Vector2(1f, 0f);
			overlay.rectTransform.pivot = new Vector2(0.5f, 0);
			overlay.rectTransform.sizeDelta = new Vector2(0, 56);

			RectTransformHelper.SetAnchoredPositionY(overlay, 16);

			Text text = UIHelper.CreateText(overlay, namePrefix + "Text", 36);
			text.text = InternationalizationManager.GetString("cell_bought") + "✓";
			text.rectTransform.anchorMin = Vector2.zero;
			text.rectTransform.anchorMax = Vector2.one;

			// The label is a child of the stripe, so toggling the stripe's GameObject also shows
			// or hides the text.
			return new ThumbnailItemOverlay(overlay, null);
		}

		/// <summary>
		/// Called by the page view for every slot; null turns the cell into an empty slot,
		/// otherwise the overlays for this scroll view type are set from the puzzle before it is
		/// loaded.
		/// </summary>
		public void ShowPuzzleMessage(PuzzleContainer puzzle)
		{
			if (puzzle == null)
			{
				// A null puzzle clears the texture and hides every overlay; the null-safe helper
				// covers overlays this type never created.
				Image.texture = null;
				Image.color = COLOR_EMPTY;
				HideThumbnailItemOverlay(_wrapFreeOrDiscount);
				HideThumbnailItemOverlay(_wrapNew);
				HideThumbnailItemOverlay(_overlayStars);
				HideThumbnailItemOverlay(_overlaySaveGame);
				HideThumbnailItemOverlay(_overlayAlreadyBought);
				PuzzleContainer = null;

				return;
			}

			// Free takes precedence over discount: a price of 0 shows the red free label even if
			// the puzzle is also discounted, and a paid puzzle without discount hides the wrap.
			// Colour and text are set on every call because the cell may have shown another puzzle
			// before.
			if (_scrollView.Type == ThumbnailScrollViewType.Shop)
			{
				bool hasWrap = false;

				if (puzzle.Price == 0)
				{
					hasWrap = true;
					_wrapFreeOrDiscount.Image.color = ColorHelper.CreateColor(252, 31, 47);
					_wrapFreeOrDiscount.Text.text = InternationalizationManager.GetString("cell_free");
				}
				else if (puzzle.IsDiscounted)
				{
					hasWrap = true;
					_wrapFreeOrDiscount.Image.color = ColorHelper.CreateColor(255, 128, 0);
					_wrapFreeOrDiscount.Text.text = puzzle.Discount;
				}

				_wrapFreeOrDiscount.Image.gameObject.SetActive(hasWrap);
				_wrapNew.Image.gameObject.SetActive(puzzle.HasNewTag);
			}
			else if (_scrollView.Type == ThumbnailScrollViewType.MyPuzzles)
			{
				// The stars badge appears only when the puzzle has a rating; its text is updated
				// only in that case, since it is hidden otherwise.
				bool overlayStars = puzzle.Rating != null;
				if (overlayStars)
				{
					int stars = puzzle.Rating.stars;
					_overlayStars.Text.text = stars.ToString();
				}

				_overlayStars.Image.gameObject.SetActive(overlayStars);
				_wrapNew.Image.gameObject.SetActive(puzzle.IsNew);
				_overlaySaveGame.Image.gameObject.SetActive(puzzle.HasSaveGame);
			}
			else if (_scrollView.Type == ThumbnailScrollViewType.SpotlightContent)
			{
				_overlayAlreadyBought.Image.gameObject.SetActive(puzzle.DoesUserOwnPuzzle());
			}

			// LoadPuzzleContainer runs only for a non-null puzzle, after the overlays are set.
			LoadPuzzleContainer(puzzle);
		}

		/// <summary>
		/// A cell without a puzzle always has its tween switched off. Otherwise it is switched on
		/// only when enable is true and a random roll passes: a 0.5 chance, dropping to 0.2 once
		/// the static counter reaches 9. Example: enable true, counter 10, roll 0.3 gives 0.3 &lt;
		/// 0.2, so the tween stays off.
		/// </summary>
		public void EnableKenBurns(bool enable)
		{
			if (_kenBurns != null)
			{
				if (PuzzleContainer == null)
				{
					_kenBurns.EnableTween(false);
					return;
				}

				float ratio = 0.5f;
				
				if (RawImageKenBurns.KenBurnsCounter >= 9)
				{
					ratio = 0.2f;
				}

				_kenBurns.EnableTween(enable && UnityEngine.Random.value < ratio);
			}
		}

		private void HideThumbnailItemOverlay(ThumbnailItemOverlay overlay)
		{
			if (overlay != null)
			{
				overlay.Image.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The new GameObject is parented without keeping world position, so it takes its layout
		/// from the parent grid; Initialize must run before the view is used.
		/// </summary>
		public static ThumbnailItemView Create(Transform parent, ThumbnailScrollView scrollview)
		{
			GameObject gameObject = new GameObject("Thumbnail");
			gameObject.transform.SetParent(parent, false);
			ThumbnailItemView thumbnailItemView = gameObject.AddComponent<ThumbnailItemView>();
			thumbnailItemView.Initialize(scrollview);
			return thumbnailItemView;
		}
	}
}
