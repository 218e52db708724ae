// Part of the Unity engine stand-in: application settings and paths, time, screen, device, log and player prefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string message, string stackTrace, LogType type) => logMessageReceived?.Invoke(message, stackTrace, type);

		// Everything the game stores lives under PUZZLE_DATA_DIR (default: a folder in the system's temp folder).
		static string DataDir(string sub)
		{
			var root = Environment.GetEnvironmentVariable("PUZZLE_DATA_DIR");
			if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "puzzle-data");
			var dir = Path.Combine(root, sub);
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static string persistentDataPath => DataDir("persistent");
		public static string temporaryCachePath => DataDir("cache");
		public static string version => Environment.GetEnvironmentVariable("PUZZLE_APP_VERSION") ?? "1.0.0";
		public static RuntimePlatform platform => EngineHost.Platform ?? (OperatingSystem.IsWindows() ? RuntimePlatform.WindowsEditor : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXEditor : RuntimePlatform.LinuxEditor);
		public static bool isEditor => EngineHost.Platform == null;
		public static SystemLanguage systemLanguage
		{
			get
			{
				var n = System.Globalization.CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
				// The first word of the culture's English name is parsed, so a Chinese culture
				// gives Chinese and an unlisted language gives English, whereas Unity reports
				// ChineseSimplified, ChineseTraditional or Unknown.
				return Enum.TryParse(n, out SystemLanguage l) ? l : SystemLanguage.English;
			}
		}
		/// <summary>
		/// Always reports a network connection, unlike Unity, which reports the device's actual
		/// state.
		/// </summary>
		public static NetworkReachability internetReachability { get; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			// Sets the quit flag even when isEditor is true, whereas Unity ignores Quit in the
			// editor.
			EngineHost.QuitRequested = true;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime => inFixedStep ? fixedDeltaTime : s_delta;
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }
		static float s_delta;
		internal static bool inFixedStep;

		internal static void Advance(float delta)
		{
			frameCount++;
			unscaledDeltaTime = delta;
			// No cap is applied to the step, unlike Unity, which limits deltaTime by
			// Time.maximumDeltaTime.
			s_delta = delta * timeScale;
			time += s_delta;
			unscaledTime += delta;
			// Grows only by the frame steps handed to Advance, whereas Unity's value is wall-clock
			// time.
			realtimeSinceStartup += delta;
		}

		internal static void Reset()
		{
			time = unscaledTime = realtimeSinceStartup = unscaledDeltaTime = s_delta = 0;
			frameCount = 0;
			timeScale = 1;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values, unlike Unity, which reports the actual display.
		/// </summary>
		public static int width { get; } = 1920;
		public static int height { get; } = 1080;
		public static float dpi { get; } = 320;
	}

	public static class SystemInfo
	{
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static string deviceModel => "PC";
		public static DeviceType deviceType => DeviceType.Desktop;
	}

	public static class QualitySettings
	{
		public static int masterTextureLimit { get; set; }
	}

	public static class Debug
	{

		static void Write(LogType type, object message)
		{
			var text = message?.ToString() ?? "Null";
			EngineHost.LogOutput?.WriteLine(type == LogType.Log ? text : $"{type}: {text}");
			Application.RaiseLog(text, type == LogType.Exception && message is Exception e ? e.StackTrace ?? "" : "", type);
		}

		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception);
	}

	// Kept in a JSON file under Application.persistentDataPath, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				}
				return s_values;
			}
		}

		internal static void ClearCache() { s_values = null; }

		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}

		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);

		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) =>
			Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) =>
			Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0);
		public static float GetFloat(string key, float defaultValue) =>
			Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;

		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Save();
		}

		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
	}
}
