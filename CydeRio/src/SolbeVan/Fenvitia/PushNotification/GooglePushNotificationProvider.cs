using Prime31;

namespace SolbeVan.Fenvitia.PushNotification
{
    public class GooglePushNotificationProvider : AbstractPushNotificationProvider
    {
        const string SENDER_ID = "YOUR_GCM_SENDER_ID";

        // Google GCM are asynchronous so we store the errors/device tokens until the next chance 
        // we have to send them to the main thread
        private string _registrationError;
        private string _deviceToken;

        public GooglePushNotificationProvider()
            : base()
        {

        }

        public override void Initialize()
        {
            // Listen for Google events
            GoogleCloudMessagingManager.registrationSucceededEvent += registrationId =>
            {
                // The token is kept after raising the event, so GetDeviceToken and IsAlertEnabled
                // see it later.
                _deviceToken = registrationId;
                RaiseReceivedRegistration(_deviceToken, null);
            };
            GoogleCloudMessagingManager.registrationFailedEvent += error =>
            {
                _registrationError = error;
                RaiseReceivedRegistration(null, error);
            };
            GoogleCloudMessagingManager.notificationReceivedEvent += dict =>
            {
                string subtitle = null;
                if (dict.ContainsKey("subtitle"))
                {
                    // A value that is not a string becomes null rather than throwing.
                    subtitle = dict["subtitle"] as string;
                }
                string url = null;
                if (dict.ContainsKey("url"))
                {
                    url = dict["url"] as string;
                }
                RaiseReceivedNotificationEvent(subtitle, url);

                // clear the notification from the status bar
                GoogleCloudMessaging.cancelAll();
            };
        }

        /// <summary>
        /// The id argument is ignored; registration always uses the fixed sender id.
        /// </summary>
        public override void Register(string id = null)
        {
            GoogleCloudMessaging.register(SENDER_ID);
        }

        public override string GetRegistrationError()
        {
            // Hands back the pending error once and clears it, so a second call returns null until
            // another registration failure arrives.
            string error = _registrationError;
            _registrationError = null;
            return error;
        }

        public override string GetDeviceToken()
        {
            return _deviceToken;
        }

        public override bool IsAlertEnabled()
        {
            // No easy API to find out. We simply return true if we have a device token
            return (!string.IsNullOrEmpty(_deviceToken));
        }

        public override bool CheckNotification()
        {
            // Check if the user tapped on a notification:
            GoogleCloudMessaging.checkForNotifications();
            // Always false; any tapped notification is reported through notificationReceivedEvent
            // instead.
            return false;
        }
    }
}
