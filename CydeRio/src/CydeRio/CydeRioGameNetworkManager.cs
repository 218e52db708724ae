/*
 * Connects the game network sign-in to the main menu. Once the provider reports initialization, a
 * signed-in player goes through the account checks. Otherwise Google Play service errors are
 * turned into localized messages. If the signed-in user ID differs from the stored one, the local
 * credentials are reset and the player is told about the change. It also converts game times into
 * the unit the platform expects.
 */
using SolbeVan.Fenvitia.GameNetwork;

namespace CydeRio {
	using UnityEngine;

	using SolbeVan.Fenvitia.Helpa.Helpers;

	public class CydeRioGameNetworkManager : GameNetworkManager {

		public static void Initialize () {
			if (CreateProvider ()) {
				// OnInitialize receives the provider's error text, which may be empty when
				// initialization succeeded.
				Provider.OnInitialized += OnInitialize;
				Provider.Initialize ();
			}
		}

		static void OnInitialize (string error) {
			// Without a main menu there is nowhere to show messages or refresh data, so the
			// callback does nothing.
			if (MainMenu.Instance == null)
				return;
				
			if (GameNetworkManager.IsSignedIn ()) {
				HandleSignIn ();
			} else {
                if (HardwareHelper.IsGooglePlay && !string.IsNullOrEmpty(error))
                {
                    string message = null;

                    // The error codes are matched as substrings, so any error text that contains
                    // the code is handled. Errors that are not listed produce no message.
                    if (error.Contains("SERVICE_VERSION_UPDATE_REQUIRED"))
                    {
                        message = InternationalizationManager.GetString("game_network_update_google_play");
                    } else if (error.Contains("SERVICE_MISSING") || error.Contains("SERVICE_INVALID") || error.Contains("SERVICE_DISABLED"))
                    {
                        message = InternationalizationManager.GetString("game_network_install_google_play");
                    }

                    if (!string.IsNullOrEmpty(message))
                    {
                        // No message is shown while the tutorial is running.
                        if (TutorialManager.IsTutorialRunning)
                            return;

                        MainMenu.Instance.MessageView.ShowInfo(message, null, MessageStyle.OK, SoundStyle.Error, null);
                    }
                }
			}
		}

		static void HandleSignIn () {

			string userID = GameNetworkManager.GetUserID ();
			if (string.IsNullOrEmpty (userID)) {
				return;
			}


			// A pending "asked for login" date is logged once as a successful login and then
			// cleared, so the event fires only once.
			if (PersistenceManager.Instance.AskedUserForGameCenterDate != null) {
				AnalyticsManager.LogEvent ("Asked for Game Network Login successfully");
				PersistenceManager.Instance.AskedUserForGameCenterDate = null;
			}

			if (PersistenceManager.Instance.HasUserCredentials) {
				string gameCenterID = PersistenceManager.Instance.GameCenterID;
				// If the same user is signed in again, the method returns before
				// UpdateCombinedData runs.
				if (userID.Equals (gameCenterID))
					return;
		
				HandleGameCenterDidChange (userID);
			} 

			// Players with no stored credentials reach this call directly, without any reset.
			MainMenu.Instance.UpdateCombinedData(-1);
		}

		static void HandleGameCenterDidChange (string currentPlayerID) {

			// Credentials and the last user message are cleared before the menu content is
			// reloaded, so the reload does not show the previous user's data.
			PersistenceManager.Instance.ResetUserCredentials ();
			PersistenceManager.Instance.LastUserMessage = null;

			MainMenu.Instance.ReloadMainMenuContent ();

			var newUserName = GameNetworkManager.GetUserName ();
            string message = string.Format (InternationalizationManager.GetString ("message_game_center_user_changed"), newUserName);
            // The localized text names Game Center; here it is replaced with the configured
            // service name, so the same string works on every platform.
            message = message.Replace("Game Center", ConfigurationManager.GameServiceName);

			MainMenu.Instance.MessageView.ShowInfo (message, null, MessageStyle.OK, SoundStyle.Default, null);
		}

        // Game times are kept in hundredths of a second; the platform expects thousandths of a second.
        public static long ConvertTimeToPlatformTimeUnit(long hundredthOfASeconds)
        {
            long platformValue = hundredthOfASeconds;
            // For example, 1234 hundredths (12.34 s) become 12340 thousandths.
            platformValue *= 10;
            return platformValue;
        }

	}
}
