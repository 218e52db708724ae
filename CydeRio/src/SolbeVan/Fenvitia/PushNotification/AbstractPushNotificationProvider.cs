using System;

namespace SolbeVan.Fenvitia.PushNotification
{
    /// <summary>
    /// A push service. Results arrive through the events, or are polled through GetDeviceToken and
    /// GetRegistrationError.
    /// </summary>
    public abstract class AbstractPushNotificationProvider
    {
        /// <summary>
        /// Device token and error; one of them is null.
        /// </summary>
        public event Action<string, string> OnReceivedRegistration;

        /// <summary>
        /// Text and URL of a notification the user opened.
        /// </summary>
        public event Action<string, string> OnReceivedNotification;

        protected void RaiseReceivedRegistration(string deviceToken, string error)
        {
            if (OnReceivedRegistration != null)
            {
                OnReceivedRegistration(deviceToken, error);
            }
        }

        protected void RaiseReceivedNotificationEvent(string text, string url)
        {
            if (OnReceivedNotification != null)
            {
                OnReceivedNotification(text, url);
            }
        }

        public abstract void Initialize();

        public abstract void Register(string id = null);

        public abstract string GetRegistrationError();

        public abstract string GetDeviceToken();

        public abstract bool IsAlertEnabled();

        /// <summary>
        /// True when a notification was opened since the last check.
        /// </summary>
        public abstract bool CheckNotification();
    }
}
