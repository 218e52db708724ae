/*
 * Asks for an app review once the app has started at least three times and no answer has been
 * recorded yet, and opens the store page that matches the current platform.
 */
using UnityEngine;

namespace CydeRio
{
    public static class AskUserToRateGame
    {
        public static bool IfEnoughManyAppStarts(int appStarts)
        {
            if ((!PersistenceManager.Instance.AskedForAppReview) && (appStarts >= 3))
            {
                string message = InternationalizationManager.GetString("message_review_question");
                // The first callback changes nothing, so that answer leaves the question open for
                // a later start. The other two set the flag so it is never asked again, and the
                // last one also opens the store.
                MainMenu.Instance.MessageView.AskQuestion(MessageStyle.RateGame, message, () => {},
                    () => { PersistenceManager.Instance.AskedForAppReview = true; },
                    () => { PersistenceManager.Instance.AskedForAppReview = true; OpenAppStore(); });
                return true;
            }
            return false;
        }

        /// <summary>
        /// The platforms are checked in order: iOS, Google Play, Amazon. Any other platform falls
        /// back to a web page.
        /// </summary>
        public static void OpenAppStore()
        {
            if (SolbeVan.Fenvitia.Helpa.Helpers.HardwareHelper.IsiOS)
            {
                Application.OpenURL("https://itunes.apple.com/app/id000000000");
            }
            else if (SolbeVan.Fenvitia.Helpa.Helpers.HardwareHelper.IsGooglePlay)
            {
                Application.OpenURL("market://details?id=com.example.puzzle");
            }
            else if (SolbeVan.Fenvitia.Helpa.Helpers.HardwareHelper.IsAmazon)
            {
                Application.OpenURL("amzn://apps/android?p=com.example.puzzle");
            }
            else
            {
                Application.OpenURL("http://www.publisher.example/");
            }
        }
    }
}
