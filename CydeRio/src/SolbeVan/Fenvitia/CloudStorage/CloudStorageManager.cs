namespace SolbeVan.Fenvitia.CloudStorage
{
    /// <summary>
    /// Static front of the cloud store; reads answer null without a provider.
    /// </summary>
    public class CloudStorageManager
    {
        public static AbstractCloudStorageProvider Provider = null;

        /// <summary>
        /// Creates the store once; false if one exists.
        /// </summary>
        public static bool CreateProvider()
        {
            if (Provider == null)
            {
                Provider = new DummyCloudStorageProvider();
                return true;
            }

            return false;
        }

        public static string GetValue(string key)
        {
            if (Provider != null)
            {
                return Provider.GetValue(key);
            }

            return null;
        }

        public static void SetValue(string key, string value)
        {
            if (Provider != null)
            {
                Provider.SetValue(key, value);
            }
        }
    }
}
