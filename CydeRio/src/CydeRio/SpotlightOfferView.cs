/*
 * Shows the offer panel for a spotlight and runs its purchase. ShowSpotlight stores the container
 * and, if it has a promo item, fills the panel from BackendHelper's analysis of that promo against
 * the given puzzle list. The buy button goes through a coin check, a temporary-account prompt and
 * possibly a confirmation before CommunicationManager.BuySpotlight. The result of that call
 * refreshes coins and menu content and starts downloads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SolbeVan.Fenvitia.Helpa.Helpers;
using ProtoDataModel;

namespace CydeRio {
	public class SpotlightOfferView : MonoBehaviour {
		#region Editor fields
		[SerializeField]
		public Image WhiteBottomBorderImage;
		[SerializeField]
		private Text _numberOfPuzzles;
		[SerializeField]
		public CanvasGroup CanvasGroup;
		[SerializeField]
		public GameObject OfferViewChildGameObject;
		[SerializeField]
		public Button CloseButton;
		
		[SerializeField]
		private GameObject _offerDetails;
		[SerializeField]
		private SpotlightOfferInformationRow InformationRow1;
		[SerializeField]
		private SpotlightOfferInformationRow InformationRow2;

		[SerializeField]
		private Button _buySpotlightButton;
		[SerializeField]
		private Text _discountText;
		[SerializeField]
		private Text _priceText;
		[SerializeField]
		private Text _offerInformationText;

		#endregion

		/// <summary>
		/// Set by ShowSpotlight; the buy handlers read its price and promo id, so a purchase refers
		/// to the last spotlight shown.
		/// </summary>
		private PuzzleContainer _puzzle;
		public PuzzleContainer Puzzle {
			get {
				return _puzzle;
			}
		}

		#region Methods

		public void Initialize() {
			gameObject.SetActive(false);
			MainMenu.Connect(_buySpotlightButton, OnTappedBuySpotlight);
			MainMenu.Connect(CloseButton, () => {
				MainMenu.Instance.SpotlightView.ToggleSpotlightVisibility(null);
			}, false, TutorialCommand.SpotlightClose);
		}
		
		public void SetVisible(bool visible) {
			GameObjectHelper.EnableGameObject(OfferViewChildGameObject, visible);
		}

		public void ShowSpotlight(PuzzleContainer puzzle, List<PuzzleMessage> puzzles) {
			_puzzle = puzzle;
			// Without a promo item the panel is neither shown nor refilled.
			if (_puzzle.PromoItemMessage != null) {
				SetVisible(true);
				ShowPromoItem(_puzzle.PromoItemMessage, puzzles);
			}
		}

		private void ShowPromoItem(PromoItemMessage promoItem, List<PuzzleMessage> puzzles) {
			bool containsNewPuzzles;
			bool priceIsLower;
			bool isOffer = false;
			BackendHelper.AnalyzeSpotlight (promoItem, puzzles, out containsNewPuzzles, out priceIsLower, out isOffer);

			_numberOfPuzzles.text = promoItem.puzzles.Count.ToString ();
			_offerDetails.gameObject.SetActive (isOffer);
			_offerInformationText.gameObject.SetActive (!isOffer);

			string title = string.Empty;
			string info = string.Empty;
			
			// Checked in order: an offer shows price details; otherwise no new puzzles, then a
			// lower price, picks the information text and title. If none applies, both stay empty.
			if (isOffer) {
				ShowOffer (promoItem);
				title = InternationalizationManager.GetString("spotlight_content_title_offer");
			} else if (!containsNewPuzzles) {
				info = InternationalizationManager.GetString("spotlight_offer_ownspuzzles");
				title = InternationalizationManager.GetString("spotlight_content_title_ownspuzzles");
			} else if (priceIsLower) {
				info = InternationalizationManager.GetString("spotlight_offer_baddeal");
				title = InternationalizationManager.GetString("spotlight_content_title_offer");
			}

			_offerInformationText.text = info;
			MainMenu.Instance.SpotlightView.ThumbnailView.Title.text = title;
		}
		
		private void ShowOffer(PromoItemMessage promoItem) {
			var accumulatedPrice = promoItem.accumulatedPrice;
			// The regular price row is struck through; the savings row shows the savings value
			// prefixed with a minus sign.
			InformationRow1.Show(InternationalizationManager.GetString ("spotlight_offer_regularprice"), accumulatedPrice.ToString (), true); // Original price with strike trough

			var savings = promoItem.savings;
			InformationRow2.Show(InternationalizationManager.GetString ("spotlight_offer_savings"), "-" + savings, false); // Value in orange
			
			_discountText.text = _puzzle.Discount; // 30% OFF
			_priceText.text = _puzzle.Price.ToString (); // Current Value
		}
		
		#endregion

		#region Button click handler

		private void OnTappedBuySpotlight() {
			// Stops here when the coin check reports too few coins for the price.
			if (AskUserToBuyCoins.IfHeHasNotEnoughCoins(_puzzle.Price)){
				return;
			}

			WarnAboutTempAccount.AndAskForGameNetworkLogin("Buying Spotlight", OnBuySpotlightWithTempUser);
		}
		
		private void OnBuySpotlightWithTempUser(bool useTempAccountAnyway) {
			// A true answer buys at once; otherwise the user gets a yes/no confirmation that leads
			// to BuySpotlight.
			if (useTempAccountAnyway) {
				BuySpotlight ();
			} else {
				var message = InternationalizationManager.GetString("spotlight_buy_confirmation");
				MainMenu.Instance.MessageView.AskQuestion (MessageStyle.YesNo, message, BuySpotlight);
			}
		}
		
		private void BuySpotlight() {
			if (_puzzle == null) {
				return;
			}
			// The loading indicator stays up until OnBoughtSpotlight, which hides it on both
			// success and failure.
			MainMenu.Instance.LoadingIndicatorView.SetVisible(true);
			CommunicationManager.BuySpotlight (_puzzle.PromoItemMessage.id, _puzzle.Price, OnBoughtSpotlight);
		}
		
		private void OnBoughtSpotlight(AsyncMessage<PurchasedPuzzlesResult> message) {
			MainMenu.Instance.LoadingIndicatorView.SetVisible(false);
			if(message.WasSuccesful) {
				var result = message.Message;
				// On success the coin change is animated from the old to the new balance, the menu
				// reloads, and the spotlight is shown again for the same container. The bought
				// puzzles are queued for download before the price is logged as the event sum.
				MainMenu.Instance.CoinsView.AnimateCoinsValueChange(result.OldCoinBalance, result.NewCoinBalance);
				MainMenu.Instance.ReloadMainMenuContent();
				MainMenu.Instance.SpotlightView.ShowSpotlight(_puzzle);
				MainMenu.Instance.PuzzleDownloadView.DownloadPuzzles(result.Puzzles);

				var spotlight = _puzzle.TrackingID;
				var price = _puzzle.Price.ToString();
				var sum = _puzzle.Price;
				AnalyticsManager.LogEventWithSum("Bought Spotlight", sum, "Spotlight", spotlight, "Coins", price);
			} else {
				MainMenu.Instance.MessageView.ShowError(message);
			}

		}

		#endregion

	}
}
