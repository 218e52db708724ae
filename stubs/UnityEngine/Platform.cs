// Part of the Unity engine stand-in: the Android Java bridge with the device's Java side, and the Social API's local user.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	// On the Android device (EngineHost.Platform) calls go to its Java side; elsewhere they are logged and reads give the type's default.
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_className;

		public AndroidJavaObject(string className, params object[] args) { m_className = className; }

		object Ask(string member, object[] args)
		{
			if (EngineHost.Platform == RuntimePlatform.Android) return AndroidDevice.Java(m_className, member, args);
			Debug.Log($"{m_className}.{member}: no Java runtime on this machine");
			return null;
		}

		public T GetStatic<T>(string fieldName) => Ask(fieldName, null) is T value ? value : default;
		public void CallStatic(string methodName, params object[] args) => Ask(methodName, args);
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	// The device's Java side: the SDK level from PUZZLE_ANDROID_SDK (default 23, Android 6), the activity, and the maker's
	// permission helper, whose request waits for the player's answer (EngineHost.AnswerPermission) and goes back to the game
	// as that helper sends it: PermissionRequestCallbackInternal on the object GarrozaPermissionRequester.
	static class AndroidDevice
	{
		internal static string s_permissionAsked;

		internal static object Java(string className, string member, object[] args)
		{
			if (member == "SDK_INT") return int.TryParse(Environment.GetEnvironmentVariable("PUZZLE_ANDROID_SDK"), out int sdk) ? sdk : 23;
			if (member == "currentActivity") return new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
			if (member == "grantPermission")
			{
				s_permissionAsked = (string)args[1];
				Debug.Log($"Android: the app asks for the permission {s_permissionAsked} (allow or deny)");
				return null;
			}
			Debug.Log($"{className}.{member}: not on this device");
			return null;
		}

		internal static bool Answer(bool granted)
		{
			if (s_permissionAsked == null) return false;
			s_permissionAsked = null;
			GameObject.Find("GarrozaPermissionRequester").SendMessage("PermissionRequestCallbackInternal", granted ? "PERMISSION_GRANTED" : "PERMISSION_DENIED");
			return true;
		}
	}

	public static class Social
	{
		public static ILocalUser localUser { get; } = new LocalUser();

		sealed class LocalUser : ILocalUser
		{
			public string id => "0";
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }
	}

	public interface IScore
	{
		string userID { get; }
		long value { get; }
		int rank { get; }
	}

	public interface ILeaderboard
	{
		IScore localUserScore { get; }
		IScore[] scores { get; }
	}
}
