// Part of the Unity engine stand-in: the Android Java bridge (no Java on this machine) and the Social API's local user.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	// Nothing answers on this machine: calls are logged, reads give the type's default.
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_className;

		public AndroidJavaObject(string className, params object[] args) { m_className = className; }

		public T GetStatic<T>(string fieldName) => default;
		public void CallStatic(string methodName, params object[] args) => Debug.Log($"{m_className}.{methodName}: no Java runtime on this machine");
		public T CallStatic<T>(string methodName, params object[] args)
		{
			CallStatic(methodName, args);
			return default;
		}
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
		string id { get; }
		IScore localUserScore { get; }
		IScore[] scores { get; }
	}
}
