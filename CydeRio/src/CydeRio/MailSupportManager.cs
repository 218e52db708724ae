/*
 * Builds everything a support request by mail needs and returns it as one description object. The
 * subject names the platform, and the body opens with blank space followed by a divider-framed
 * block of app version, OS, device model and, when one is known, the user's identity. The identity
 * comes from the game network, then the stored game center id, then the temporary auth id. A
 * localized message carries the highlighted support address and, if available, the labeled user
 * id, with a flag saying whether native mail composition is possible.
 */
using ProtoDataModel;
using SolbeVan.Fenvitia.GameNetwork;
using UnityEngine;

namespace CydeRio
{
    /// <summary>
    /// Manages the creating of mail based support requests.
    /// </summary>
    public static class MailSupportManager
    {
        /// <summary>
        /// Gets an description of what to do if the user wants to send an mail to the support.
        /// </summary>
        /// <returns>The according <see cref="MailDescription"/> object.</returns>
        public static MailDescription GetMail()
        {
            string subject = "CydeRio " + ConfigurationManager.PlatformName;

            // The leading blank lines leave room for the user's own text above the diagnostic
            // block.
            string text = "\n\n\n\n\n\n\n";
            text += "\n-----------------------------------------";
            text += "\nApp-Version: " + ConfigurationManager.ApplicationVersion;
            text += "\nOS: ";
            string operatingSytem = SystemInfo.operatingSystem;
            // Guarded because Replace on a null string would throw; for example "iPhone OS 9.3"
            // becomes "iOS 9.3".
            if (!string.IsNullOrEmpty(operatingSytem))
            {
                operatingSytem = operatingSytem.Replace("iPhone OS", "iOS");
            }
            text += operatingSytem;
            text += "\nDevice: " + SystemInfo.deviceModel;

            string userIDNameMessage = null;
            string userID = null;

#pragma warning disable CS0618
            string id = GameNetworkManager.Provider.GetUserID();
#pragma warning restore CS0618
            // An empty network id falls back to the persisted game center id, which gets the same
            // preferred label.
            if (string.IsNullOrEmpty(id))
            {
                id = PersistenceManager.Instance.GameCenterID;
            }

            if (!string.IsNullOrEmpty(id))
            {
                userIDNameMessage = ConfigurationManager.PreferredAuthenticationIdTypeName;
                userID = id;
            }
            else
            {
                // The temporary id is used only when neither permanent id exists.
                string tempID = PersistenceManager.Instance.TempAuthID;
                if (!string.IsNullOrEmpty(tempID))
                {
                    userIDNameMessage = "Temp ID";
                    userID = tempID;
                }
            }

            // With no id at all, the identity line is left out of the body.
            if (!string.IsNullOrEmpty(userIDNameMessage))
            {
                text += "\n" + userIDNameMessage + ": " + userID;
            }
            
            text += "\n-----------------------------------------";

            string messageFormat = InternationalizationManager.GetString("main_customer_service_no_mail_account");
            string address = "<color=#DFA332>support@puzzle-app.example</color>";
            // The localized format receives the rich-text coloured address as its first argument.
            string message = string.Format(messageFormat, address);

            if (!string.IsNullOrEmpty(userIDNameMessage))
            {
                string providingUserIDNameFormat = InternationalizationManager.GetString("main_customer_service_no_mail_account_provide_user_id");
                string providingUserIDName = userIDNameMessage + " <color=#DFA332>" + userID + "</color>";
                message += " " + string.Format(providingUserIDNameFormat, providingUserIDName);
            }

            MailDescription mailDescription = new MailDescription
            {
                CanComposeMail = PuzzleNativeBindings.CanComposeMail(),
                EmailAddress = "support@puzzle-app.example",
                EmailSubject = subject,
                EmailText = text,
                MessageText = message
            };
            return mailDescription;
        }
    }
}
