// Stand-in for the Prime31 Google Play Game Services plug-in: a local player of this machine, signed out until authenticate(); calls are
// recorded, each with a log line.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class PlayGameServices
	{
		const string SignedInKey = "PlayGameServices.signedIn";
		const string PlayerIdKey = "PlayGameServices.playerId";

		static GPGPlayerInfo s_player;

		// What the calls were given while signed in: every score submitted, the unlocked achievements and the steps added.
		public static readonly List<GPGScore> submittedScores = new List<GPGScore>();
		public static readonly List<string> unlockedAchievements = new List<string>();
		public static readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int>();
		public static int achievementsShown;
		public static int leaderboardsShown;

		// Succeeds only for a player who signed in interactively before on this machine.
		public static void attemptSilentAuthentication()
		{
			if (PlayerPrefs.GetInt(SignedInKey, 0) == 1)
			{
				SignIn();
			}
			else
			{
				s_player = null;
				GPGManager.RaiseAuthenticationFailed("no previous sign-in on this device");
			}
		}

		public static void authenticate()
		{
			PlayerPrefs.SetInt(SignedInKey, 1);
			PlayerPrefs.Save();
			SignIn();
		}

		static void SignIn()
		{
			string id = PlayerPrefs.GetString(PlayerIdKey, string.Empty);
			if (id.Length == 0)
			{
				id = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(PlayerIdKey, id);
				PlayerPrefs.Save();
			}
			s_player = new GPGPlayerInfo { playerId = id, name = Environment.UserName };
			UnityEngine.Debug.Log("Google Play Games: signed in as " + s_player.name);
			GPGManager.RaiseAuthenticationSucceeded(id);
		}

		public static bool isSignedIn()
		{
			return s_player != null;
		}

		public static GPGPlayerInfo getLocalPlayerInfo()
		{
			return s_player;
		}

		public static void showAchievements()
		{
			achievementsShown++;
			UnityEngine.Debug.Log("Google Play Games: achievements shown");
		}

		public static void showLeaderboards()
		{
			leaderboardsShown++;
			UnityEngine.Debug.Log("Google Play Games: leaderboards shown");
		}

		public static void submitScore(string leaderboardId, long score, string scoreTag)
		{
			if (isSignedIn())
			{
				submittedScores.Add(new GPGScore { leaderboardId = leaderboardId, playerId = s_player.playerId, value = score });
				UnityEngine.Debug.Log("Google Play Games: score " + score + " submitted to " + leaderboardId);
			}
		}

		public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
		{
			if (isSignedIn() && !unlockedAchievements.Contains(achievementId))
			{
				unlockedAchievements.Add(achievementId);
				UnityEngine.Debug.Log("Google Play Games: achievement " + achievementId + " unlocked");
			}
		}

		public static void incrementAchievement(string achievementId, int numSteps)
		{
			if (isSignedIn())
			{
				int steps;
				achievementSteps.TryGetValue(achievementId, out steps);
				achievementSteps[achievementId] = steps + numSteps;
				UnityEngine.Debug.Log("Google Play Games: achievement " + achievementId + " at " + achievementSteps[achievementId] + " steps");
			}
		}

		// Answers with the local player's best submitted score on the leaderboard (none if nothing was submitted).
		public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow)
		{
			if (!isSignedIn())
			{
				GPGManager.RaiseLoadScoresFailed(leaderboardId, "not signed in");
				return;
			}
			List<GPGScore> scores = new List<GPGScore>();
			foreach (GPGScore score in submittedScores)
			{
				if (score.leaderboardId == leaderboardId && (scores.Count == 0 || score.value > scores[0].value))
				{
					scores.Clear();
					scores.Add(score);
				}
			}
			GPGManager.RaiseLoadScoresSucceeded(scores);
		}
	}
}
