// Stand-in for the Prime31 Google Play Game Services plug-in's event hub: the results PlayGameServices raises.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action<List<GPGScore>> loadScoresSucceededEvent;
		public static event Action<string, string> loadScoresFailedEvent;

		internal static void RaiseAuthenticationSucceeded(string playerId)
		{
			if (authenticationSucceededEvent != null)
			{
				authenticationSucceededEvent(playerId);
			}
		}

		internal static void RaiseAuthenticationFailed(string error)
		{
			if (authenticationFailedEvent != null)
			{
				authenticationFailedEvent(error);
			}
		}

		internal static void RaiseLoadScoresSucceeded(List<GPGScore> scores)
		{
			if (loadScoresSucceededEvent != null)
			{
				loadScoresSucceededEvent(scores);
			}
		}

		internal static void RaiseLoadScoresFailed(string leaderboardId, string error)
		{
			if (loadScoresFailedEvent != null)
			{
				loadScoresFailedEvent(leaderboardId, error);
			}
		}
	}
}
