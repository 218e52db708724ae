using System.Text.RegularExpressions;
using UnityEngine;

namespace SolbeVan.Fenvitia.Helpa.Helpers
{
	/// <summary>
	/// Platform, store and screen facts. The platform and store are build settings, as in the
	/// editor they follow the build target: UNITY_ANDROID or UNITY_IOS, and on Android the define
	/// AMAZON_STORE sells through Amazon instead of Google Play. Devices and screens come from the
	/// engine.
	/// </summary>
	public static class HardwareHelper
	{
		public static bool IsEditor
		{
			get { return Application.isEditor; }
		}

		public static bool IsAndroidDevice
		{
			get { return Application.platform == RuntimePlatform.Android; }
		}

		public static bool IsAndroid
		{
#if UNITY_ANDROID
			get { return true; }
#else
			get { return IsAndroidDevice; }
#endif
		}

		public static bool IsiOS
		{
#if UNITY_IOS
			get { return true; }
#else
			get { return Application.platform == RuntimePlatform.IPhonePlayer; }
#endif
		}

		public static bool IsAmazon
		{
#if AMAZON_STORE
			get { return IsAndroid; }
#else
			get { return false; }
#endif
		}

		public static bool IsGooglePlay
		{
			get { return IsAndroid && !IsAmazon; }
		}

		public static float BiggestScreenDimension
		{
			get { return Mathf.Max(Screen.width, Screen.height); }
		}

		public static float SmallestScreenDimension
		{
			get { return Mathf.Min(Screen.width, Screen.height); }
		}

		/// <summary>
		/// The short side of the screen in inches; an unknown dpi (0) gives infinity.
		/// </summary>
		public static float DisplayHeightInInch
		{
			get { return SmallestScreenDimension / Screen.dpi; }
		}

		public static bool IsPhone
		{
			get { return DisplayHeightInInch < 3f; }
		}

		/// <summary>
		/// The first number in the OS description, e.g. 10 for "iPhone OS 10.3.1"; 0 if there is none.
		/// </summary>
		public static int MajorOperatingSystemVersion
		{
			get
			{
				Match match = Regex.Match(SystemInfo.operatingSystem ?? string.Empty, @"\d+");
				return match.Success ? int.Parse(match.Value) : 0;
			}
		}

		public static bool IsDeviceModel(string model)
		{
			return string.Equals(SystemInfo.deviceModel, model, System.StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The Android back button arrives as the Escape key.
		/// </summary>
		public static bool IsBackButtonPressed()
		{
			return Input.GetKeyDown(KeyCode.Escape);
		}
	}
}
