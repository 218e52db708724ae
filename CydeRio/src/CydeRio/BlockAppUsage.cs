/*
 * Shows messages that stop normal use of the app. One appears when the image cache reports too
 * little free space; its check-again action restarts the main menu. Another appears when the
 * stored state marks the app version as blocked; its action opens the store. An
 * UpdateRequiredException records the current version as blocked in PersistenceManager before the
 * update message is shown.
 */
using SolbeVan.Fenvitia.Helpa.Helpers;
using PeldeRen;
using System;
using UnityEngine;

namespace CydeRio
{
    public static class BlockAppUsage
    {
        public static bool IfNotEnoughFileSystemSpaceAndCheckAgain()
        {
            if (!ImageCache.Instance.CheckFreeSpace())
            {
                // The localized text names an iPad. Phones on iOS get "iPhone" instead, and every
                // non-iOS platform gets the localized generic device word. The "100" fills the
                // format placeholder.
                string text = string.Format(InternationalizationManager.GetString("message_requires_minimum_capacity"), "100");

                if (HardwareHelper.IsiOS)
                {
                    if (ConfigurationManager.IsPhone)
                    {
                        text = text.Replace("iPad", "iPhone");
                    }
                }
                else
                {
                    string device = InternationalizationManager.GetString("common_device");
                    text = text.Replace("iPad", device);
                }

                MainMenu.Instance.MessageView.ShowInfo(text, MainMenu.Instance.StartMainMenu, MessageStyle.CheckAgain);
                return true;
            }
            return false;
        }

        public static bool IfOutdatedAppVersionAndForceAppUpdate()
        {
            if (PersistenceManager.Instance.IsBlockedAppVersion)
            {
                string text = InternationalizationManager.GetString("message_user_management_requires_app_update");
                MainMenu.Instance.MessageView.ShowInfo(text, AskUserToRateGame.OpenAppStore, MessageStyle.UpdateApp);
                return true;
            }
            return false;
        }

        public static bool IsAppBlockedException(Exception exception)
        {
            if (exception is UpdateRequiredException exceptionAppVersionNotSupported)
            {
                string version = ConfigurationManager.ApplicationVersion;
                PersistenceManager.Instance.BlockedAppVersion = version;
                // The result of this call is ignored; the method returns true for any
                // UpdateRequiredException.
                IfOutdatedAppVersionAndForceAppUpdate();
                return true;
            }
            return false;
        }
    }
}
