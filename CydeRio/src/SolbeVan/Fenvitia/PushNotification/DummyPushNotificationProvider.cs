namespace SolbeVan.Fenvitia.PushNotification
{
    /// <summary>
    /// The editor's push service: registering makes up a device token, which is polled, and no
    /// notification ever arrives. Alerts count as allowed once a token exists.
    /// </summary>
    public class DummyPushNotificationProvider : AbstractPushNotificationProvider
    {
        private string _deviceToken;

        public override void Initialize()
        {
        }

        public override void Register(string id = null)
        {
            if (string.IsNullOrEmpty(_deviceToken))
            {
                _deviceToken = "editor-" + System.Guid.NewGuid().ToString("N");
            }
        }

        public override string GetRegistrationError()
        {
            return null;
        }

        public override string GetDeviceToken()
        {
            return _deviceToken;
        }

        public override bool IsAlertEnabled()
        {
            return !string.IsNullOrEmpty(_deviceToken);
        }

        public override bool CheckNotification()
        {
            return false;
        }
    }
}
