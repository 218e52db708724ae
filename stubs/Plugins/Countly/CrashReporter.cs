// Stand-in for the Countly SDK's crash reporter: the queue of crash reports that CountlyManager.SendReports hands on.
using System.Collections.Generic;

namespace Countly
{
	public static class CrashReporter
	{
		public class CountlyCrashReport
		{
			public string message;
			public Dictionary<string, string> parameters = new Dictionary<string, string>();

			public CountlyCrashReport(string message)
			{
				this.message = message;
			}
		}

		public static List<CountlyCrashReport> reports = new List<CountlyCrashReport>();
	}
}
