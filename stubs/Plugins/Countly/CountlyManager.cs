// Stand-in for the Countly analytics SDK's manager: keeps every event and crash report it is given and writes a log line
// for each; nothing goes over the network.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Countly
{
	public class CountlyManager : MonoBehaviour
	{
		public class Event
		{
			public string key;
			public long count;
			public double? sum;
			public Dictionary<string, string> segmentation;
		}

		public static readonly List<Event> events = new List<Event>();
		public static readonly List<CrashReporter.CountlyCrashReport> sentReports = new List<CrashReporter.CountlyCrashReport>();

		public string appHost;
		public string appKey;
		public string appVersion;

		public static CountlyManager Instance { get; private set; }

		void Awake()
		{
			if (Instance == null)
			{
				Instance = this;
			}
		}

		void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		public static void Emit(string key, long count, Dictionary<string, string> segmentation)
		{
			Take(new Event { key = key, count = count, segmentation = segmentation });
		}

		public static void Emit(string key, long count, double sum, Dictionary<string, string> segmentation)
		{
			Take(new Event { key = key, count = count, sum = sum, segmentation = segmentation });
		}

		static void Take(Event e)
		{
			events.Add(e);
			UnityEngine.Debug.Log("Countly event " + e.key + " count " + e.count + (e.sum.HasValue ? " sum " + e.sum : "") +
				(e.segmentation == null ? "" : " " + string.Join(", ", e.segmentation.Select(s => s.Key + "=" + s.Value))));
		}

		// Without a manager there is no session to send with, so the reports stay queued.
		public static void SendReports()
		{
			if (Instance == null)
			{
				return;
			}
			foreach (CrashReporter.CountlyCrashReport report in CrashReporter.reports)
			{
				UnityEngine.Debug.Log("Countly crash report: " + report.message);
			}
			sentReports.AddRange(CrashReporter.reports);
			CrashReporter.reports.Clear();
		}
	}
}
