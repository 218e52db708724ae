/*
 * Keeps puzzle ratings in step between the local ratings file and the platform cloud store, keyed
 * by the player's account ID. Initialize registers ResyncAndReloadMainMenu to run when the cloud
 * provider reports a load. SyncCloud first merges the cloud copy into the local account and then
 * writes the merged local ratings back. Afterwards the ratings are reloaded and the main menu's
 * shop and puzzle lists are refreshed.
 */
using UnityEngine;

using SolbeVan.Fenvitia.Helpa.Helpers;

using ProtoDataModel;
using SolbeVan.Fenvitia.CloudStorage;

namespace CydeRio {
	using SolbeVan.Fenvitia.GameNetwork;

	public class CydeRioCloudStorageManager : CloudStorageManager {

		public static void Initialize () {
			if (CreateProvider ()) {
				// The handler is attached before the provider is initialized, so a load that
				// completes during initialization still triggers the resync.
				Provider.OnLoadedFromCloud += ResyncAndReloadMainMenu;
				Provider.Initialize ();
			}
		}

		public static void ManualLoadFromCloud() {
			// Only Android starts a cloud load here; on other platforms this call does nothing.
			if (HardwareHelper.IsAndroid) {
				LoadFromCloud ();
			}
		}

		public static void LoadFromCloud () {
			string platformUserID = PuzzleRatingManager.Instance.GetAccountID();
			SolbeVan.Fenvitia.CloudStorage.CloudStorageManager.Provider.LoadFromCloud (platformUserID);
		}

		public static void ResyncAndReloadMainMenu() {
			// Passing false means only iOS asks the provider for a fresh load before the cached
			// cloud value is read.
			SyncCloud(false);
			PuzzleRatingManager.Instance.Load ();

			// The ratings are still synced and reloaded when no main menu exists; only the UI
			// refresh is skipped.
			if (MainMenu.Instance == null)
				return;

			MainMenu.Instance.ReloadShop ();
			MainMenu.Instance.ReloadMyPuzzles ();
		}

		public static void SyncCloud(bool forceResync) {
			// On Google Play nothing is read or written until the player is signed in to the game
			// network.
			if (HardwareHelper.IsGooglePlay && !GameNetworkManager.IsSignedIn ())
				return;

			// Reading comes before writing, so cloud ratings are merged into the local account
			// before the local file is uploaded.
			SyncFromCloud(forceResync);
			SyncToCloud();
		}

		static void SyncFromCloud(bool forceResync) {
			if (forceResync || HardwareHelper.IsiOS) {
				LoadFromCloud();
			}
			string platformUserID = PuzzleRatingManager.Instance.GetAccountID();
			string stringData = SolbeVan.Fenvitia.CloudStorage.CloudStorageManager.GetValue(platformUserID);

			// When there is no cloud value for this account, there is nothing to merge.
			if (string.IsNullOrEmpty(stringData))
				return;
		
			PuzzleRatingManager.Instance.MergeRatingsToAccount(stringData, platformUserID);
		}

		static void SyncToCloud() {
			string platformUserID = PuzzleRatingManager.Instance.GetAccountID();
			string datapath = PuzzleRatingManager.Instance.GetPersistencePath(platformUserID);

			PuzzleRatingsContainer localPuzzleRating = PuzzleRatingManager.Load(datapath);
			PuzzlePunchRatings allRatings = localPuzzleRating.GetAllRatings();

			// Sorting by puzzle ID and then by punch gives a stable order, for example
			// (a,2),(a,1),(b,0) becomes (a,1),(a,2),(b,0).
			allRatings.Ratings.Sort((x, y) => { 
				int val = x.puzzleID.CompareTo(y.puzzleID);
				if (val != 0)
					return val;

				return x.punch.CompareTo(y.punch); 
			});

			if (allRatings != null && allRatings.Ratings != null && allRatings.Ratings.Count > 0) {
				string serializedString = PersistenceManager.Instance.SerializeObject(allRatings);
				CloudStorageManager.SetValue(platformUserID, serializedString);
			} else {
				if (HardwareHelper.IsiOS) {
					// On iOS, an empty local rating set overwrites the cloud entry with an empty
					// string instead of leaving the old value there.
					CloudStorageManager.Provider.SetValue(platformUserID, string.Empty);
				}
			}		
		}
	}
}
