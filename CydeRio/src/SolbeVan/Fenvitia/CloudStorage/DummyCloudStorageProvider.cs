/*
 * Keeps cloud values in a dictionary backed by one file per key. SetValue writes through to the
 * file, and LoadFromCloud reads the file back and raises the loaded event only when the file holds
 * something new.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace SolbeVan.Fenvitia.CloudStorage
{
    /// <summary>
    /// The editor's cloud: one file per key in the CloudStorage folder of the persistent data path.
    /// </summary>
    public class DummyCloudStorageProvider : AbstractCloudStorageProvider
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public override void Initialize()
        {
            Directory.CreateDirectory(Folder);
        }

        public override void LoadFromCloud(string key)
        {
            string path = GetPath(key);
            string value = File.Exists(path) ? File.ReadAllText(path) : null;
            // A missing file or an unchanged value does nothing, so no event fires.
            if (value != null && value != GetValue(key))
            {
                _values[key] = value;
                RaiseLoadedFromCloud();
            }
        }

        public override string GetValue(string key)
        {
            string value;
            _values.TryGetValue(key, out value);
            return value;
        }

        public override void SetValue(string key, string value)
        {
            _values[key] = value;
            Directory.CreateDirectory(Folder);
            // A null value is stored as an empty file, which a later LoadFromCloud reads back as
            // an empty string.
            File.WriteAllText(GetPath(key), value ?? string.Empty);
        }

        private static string Folder
        {
            get { return Path.Combine(Application.persistentDataPath, "CloudStorage"); }
        }

        private static string GetPath(string key)
        {
            // Every character other than letters, digits and dots becomes an underscore: the key
            // save/slot 1 maps to the file save_slot_1.
            return Path.Combine(Folder, Regex.Replace(key, "[^a-zA-Z0-9.]", "_"));
        }
    }
}
