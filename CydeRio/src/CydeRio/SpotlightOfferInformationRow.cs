/*
 * Shows one label and price line of an offer, with an optional strike-through bar drawn over the
 * price.
 */
using UnityEngine;
using UnityEngine.UI;

using SolbeVan.Fenvitia.Helpa.ExtensionMethods;
using SolbeVan.Fenvitia.Helpa.Helpers;

namespace CydeRio {
	public class SpotlightOfferInformationRow : MonoBehaviour {
		#region Editor fields

		[SerializeField]
		private Text _informationText;
		
		[SerializeField]
		private Text _priceText;

		[SerializeField]
		private Image _strikeThroughImage;

		#endregion

		public void Show(string info, string price, bool strikeThrough = false) {
			_informationText.text = info;
			_priceText.text = price;
			if (strikeThrough) {
				// The bar is 10 wider than the price text; for example, preferred width 54 gives
				// 64.
				var width = _priceText.preferredWidth + 10;
				_strikeThroughImage.SetSizeDeltaWidth(width);
			}
			_strikeThroughImage.gameObject.SetActive(strikeThrough);
		}


	}
}
