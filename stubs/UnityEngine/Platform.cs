// Part of the Unity engine stand-in: the Android Java bridge (answered by the host, if at all) and the Social API's local user.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	// The host may play the device's Java side (EngineHost.Java); without it calls are logged and reads give the type's default.
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_className;

		public AndroidJavaObject(string className, params object[] args) { m_className = className; }

		object Ask(string member, object[] args)
		{
			if (EngineHost.Java != null) return EngineHost.Java(m_className, member, args);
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
