/*
 * Before an action that needs a game-network account, checks whether a game-network ID is stored
 * and, if not, asks the user through MessageView how to go on. The caller's callback gets true
 * when the user chooses to continue with the temporary account, and false at once when an ID is
 * already stored. The other two options never call it. The login option starts a login or settings
 * route that depends on the platform.
 */
using Prime31;
using SolbeVan.Fenvitia.Helpa.Helpers;
using System;
using UnityEngine;

namespace CydeRio
{
    public static class WarnAboutTempAccount
    {
        public static void AndAskForGameNetworkLogin(String reason, LogInWithTempUser callback)
        {
            if (String.IsNullOrEmpty(PersistenceManager.Instance.GameCenterID))
            {
                String question = InternationalizationManager.GetString("message_requires_game_center");
                question = question.Replace("Game Center", ConfigurationManager.GameServiceName);

                // The Yes, No and OK delegates map to continue, cancel and log in; for this style
                // the back button takes the No path.
                MainMenu.Instance.MessageView.AskQuestion(MessageStyle.AskForGameNetworkLogin, question, delegate
                {
                    callback(true);
                    AnalyticsManager.LogEvent("Asked for Game Network Login", "Reason", reason, "Selected Option", "Continue with Temp");
                },
                                                          delegate
                {
                    AnalyticsManager.LogEvent("Asked for Game Network Login", "Reason", reason, "Selected Option", "Cancel");
                },
                                                          delegate
                {
                    TryToLoginIntoGameNetwork();
                    AnalyticsManager.LogEvent("Asked for Game Network Login", "Reason", reason, "Selected Option", "Try to login with Game Network");
                });
            }
            else
            {
                callback(false);
            }
        }

        private static void TryToLoginIntoGameNetwork()
        {
            if (HardwareHelper.IsEditor)
            {
                Debug.Log("Login into GameNetwork is not supported in the Unity Editor, printed this message instead.");
            }
            else if (HardwareHelper.IsiOS)
            {
                int iosMajorVersion = HardwareHelper.MajorOperatingSystemVersion;

                // iOS 10 and later open the app-settings URL; earlier versions open the Game
                // Center account URL.
                if (iosMajorVersion >= 10)
                {
                    Application.OpenURL("app-settings:/");
                }
                else
                {
                    Application.OpenURL("gamecenter:/me/account");
                }
            }
            else if (HardwareHelper.IsGooglePlay)
            {
                PlayGameServices.authenticate();
            }
            else if (HardwareHelper.IsAmazon)
            {
            }
        }
    }
}
