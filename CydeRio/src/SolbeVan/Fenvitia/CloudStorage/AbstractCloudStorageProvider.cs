using System;

namespace SolbeVan.Fenvitia.CloudStorage
{
    /// <summary>
    /// A key-value cloud store with a local copy: GetValue reads the copy, LoadFromCloud refreshes
    /// it and raises OnLoadedFromCloud when the cloud held something new, SetValue writes both.
    /// </summary>
    public abstract class AbstractCloudStorageProvider
    {
        public event Action OnLoadedFromCloud;

        protected void RaiseLoadedFromCloud()
        {
            if (OnLoadedFromCloud != null)
            {
                OnLoadedFromCloud();
            }
        }

        public abstract void Initialize();

        public abstract void LoadFromCloud(string key);

        public abstract string GetValue(string key);

        public abstract void SetValue(string key, string value);
    }
}
