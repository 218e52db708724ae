/*
 * Sets up in-app purchases for the coin packs. It sends purchase success and failure events from
 * the provider to the main menu's purchase view and requests product information for the listed
 * product IDs. It also reads the last purchase receipt kept in persistence.
 */
using SolbeVan.Fenvitia.InAppPurchasia;

using SolbeVan.Fenvitia.Helpa.Helpers;

namespace CydeRio {
	using UnityEngine;

	public class CydeRioInAppPurchaseManager : InAppPurchaseManager {

		/// <summary>
		/// These six IDs are the products requested by RequestProductInfos.
		/// </summary>
		public static readonly string[] ProductIDs = new string[] {
			"puzzle.coinpack.1",
			"puzzle.coinpack.2",
			"puzzle.coinpack.3",
			"puzzle.coinpack.4",
			"puzzle.coinpack.5",
			"puzzle.coinpack.6",
		};

		public static void Initialize () {
			if (CreateProvider ()) {
				Provider.InAppPurchaseFailed += status => {
					MainMenu.Instance.InAppPurchaseView.OnPurchasedProductFailed (status);
				};
				Provider.InAppPurchaseSuccessful += receipt => {
					MainMenu.Instance.InAppPurchaseView.OnPurchasedProduct (receipt);
				};

				// In the editor, the dummy provider is given a fixed receipt string.
				if (HardwareHelper.IsEditor) {
					DummyInAppPurchaseProvider.FAKE_RECEIPT = "FakeReceipt";
				}
				Provider.Initialize ("YOUR_IN_APP_BILLING_PUBLIC_KEY");
			}
		}

		public static void RequestProductInfos () {
			RequestProductInfos (ProductIDs);
		}

		public static void DeleteInAppPurchaseReceipt () {
			// Only the receipt is cleared, but that alone makes HasOldInAppPurchaseReceipt return
			// false.
			PersistenceManager.Instance.LastInAppPurchaseReceipt = null;
		}

		public static bool HasOldInAppPurchaseReceipt (out string receipt, out string id, out string signature, out string userId) {
			receipt = PersistenceManager.Instance.LastInAppPurchaseReceipt;
			id = PersistenceManager.Instance.LastInAppPurchaseID;
			signature = PersistenceManager.Instance.LastInAppPurchaseSignature;
			userId = PersistenceManager.Instance.LastInAppPurchaseUserID;

			// All four out values are filled from persistence whatever the result; only the
			// receipt decides the return value.
			return !string.IsNullOrEmpty (receipt);
		}
	}
}
