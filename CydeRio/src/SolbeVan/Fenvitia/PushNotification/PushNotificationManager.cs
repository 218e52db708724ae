using SolbeVan.Fenvitia.Helpa.Helpers;

namespace SolbeVan.Fenvitia.PushNotification
{
    /// <summary>
    /// Holds the push provider of the running platform.
    /// </summary>
    public class PushNotificationManager
    {
        public static AbstractPushNotificationProvider Provider = null;

        /// <summary>
        /// Creates the provider once; false if one exists. The editor gets the polled dummy
        /// provider, devices the Google one (this project holds no iOS provider).
        /// </summary>
        public static bool CreateProvider()
        {
            if (Provider == null)
            {
                if (HardwareHelper.IsEditor)
                {
                    Provider = new DummyPushNotificationProvider();
                }
                else
                {
                    Provider = new GooglePushNotificationProvider();
                }
                return true;
            }

            return false;
        }
    }
}
