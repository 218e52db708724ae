using UnityEngine;
using System;
using System.Globalization;

namespace SolbeVan.Fenvitia.Helpa.Helpers
{
	/// <summary>
	/// Base class for a singleton that can be used to persist additional data (which is not saved using PlayerPrefs).
	/// Think of a manager or system that keeps the latest save states of encapsulated properties - for example songs which the player unlocked.
	/// Triggering a save sequence after changing them is now as simple as calling a Save() method on this singleton.
	/// </summary>
	/// <typeparam name="T">Type of the singleton that derives from BasePersistenceManager.</typeparam>
	public class BasePersistenceManager<T> where T : new()
	{
		/// <summary>
		/// Created lazily on first access with no locking.
		/// </summary>
		private static T _instance = default(T);
		public static T Instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = new T();
				}
				
				return _instance;
			}
		}

		#region PlayerPrefs methods
		protected void SetPlayerPrefsInt(string key, int theValue)
		{
			// Saving after each write makes the value persist even if the app is killed, at the
			// cost of a disk write per call.
			PlayerPrefs.SetInt(key, theValue);
			PlayerPrefs.Save();
		}

		protected void SetPlayerPrefsFloat(string key, float theValue)
		{
			PlayerPrefs.SetFloat(key, theValue);
			PlayerPrefs.Save();
		}

		protected void SetPlayerPrefsString(string key, string text)
		{
			PlayerPrefs.SetString(key, text);
			PlayerPrefs.Save();
		}

		protected bool GetPlayerPrefsBool(string key, bool defaultValue)
		{
			// Only a stored 1 reads as true. The default picks 1 or 0 for a missing key, so any
			// other stored number reads as false.
			if(defaultValue)
			{
				return PlayerPrefs.GetInt(key, 1) == 1;
			}
			else
			{
				return PlayerPrefs.GetInt(key, 0) == 1;
			}
		}

		protected void SetPlayerPrefsBool(string key, bool theValue)
		{
			if(theValue)
			{
				PlayerPrefs.SetInt(key, 1);
			}
			else
			{
				PlayerPrefs.SetInt(key, 0);
			}
			PlayerPrefs.Save();
		}

		protected DateTime? DateTimeFromString(string text)
		{
			DateTime result;
			// Parsing with the invariant culture keeps stored times readable regardless of the
			// device locale.
			if(DateTime.TryParse(text, CultureInfo.InvariantCulture.DateTimeFormat, System.Globalization.DateTimeStyles.None, out result))
			{
				return result;
			}
			else
			{
				return null;
			}
		}

		protected DateTime? GetDateTimeFromPlayerPrefs(string key)
		{
			string text = PlayerPrefs.GetString(key);
			return this.DateTimeFromString(text);
		}

		protected string DateTimeToString(DateTime date)
		{
			// The invariant general format drops fractions of a second, so stored times have
			// whole-second precision.
			return date.ToString(CultureInfo.InvariantCulture.DateTimeFormat);
		}

		protected void SetDateTimeToPlayerPrefs(string key, DateTime? date)
		{
			if(date.HasValue)
			{
				string text = this.DateTimeToString(date.Value);
				this.SetPlayerPrefsString(key, text);
			}
			else
			{
				// A null date removes the key, and reading it back then yields null.
				PlayerPrefs.DeleteKey(key);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// A missing or unreadable time allows the action. A gap must strictly exceed the minimum:
		/// last at 10:00:00 with a 3600 s gap allows it only after 11:00:00.
		/// </summary>
		public bool ShouldDoAction(string action, double minimumGapInSeconds)
		{
			string text = PlayerPrefs.GetString(action, null);
			if(text == null)
			{
				return true;
			}
			DateTime? lastActionDate = this.DateTimeFromString(text);
			if(lastActionDate.HasValue)
			{
				double gapInSeconds = DateTime.Now.Subtract(lastActionDate.Value).TotalSeconds;
				// A negative gap means the device clock moved back, and the action is allowed
				// rather than blocked.
				if(gapInSeconds < 0)
				{
					return true;
				}
				if(gapInSeconds > minimumGapInSeconds)
				{
					return true;
				}
			}
			else
			{
				return true;
			}
			return false;
		}
		
		public void DidAction(string action)
		{
			// Stored in local time, matching DateTime.Now in ShouldDoAction.
			string text = this.DateTimeToString(System.DateTime.Now);
			this.SetPlayerPrefsString(action, text);
		}
		#endregion
	}
}
