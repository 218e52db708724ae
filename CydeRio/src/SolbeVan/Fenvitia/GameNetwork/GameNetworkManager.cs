using System;

namespace SolbeVan.Fenvitia.GameNetwork
{
	/// <summary>
	/// Game network manager.
	/// </summary>
	public class GameNetworkManager
	{
		/// <summary>
		/// The current active provider.
		/// </summary>
		public static AbstractGameNetworkProvider Provider = null;

		/// <summary>
		/// Creates the provider.
		/// </summary>
		/// <returns>Boolean indicating success of false if there is already an existing provider.</returns>
		public static bool CreateProvider()
		{
			// Only the first call creates a provider; later calls keep the existing one, even one
			// assigned directly to Provider.
			if(Provider == null)
			{
				// This does not call Initialize; the caller subscribes to OnInitialized and then
				// starts it.
				Provider = new GooglePlayGameNetworkProvider();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the user is signed in to the active provider.
		/// </summary>
		/// <returns><c>true</c> if this instance is signed in; otherwise, <c>false</c>.</returns>
		public static bool IsSignedIn()
		{
			// Every method here is a no-op without a provider, and queries then answer false or
			// null.
			if(Provider != null)
			{
				return Provider.IsSignedIn();
			}

			return false;
		}

		/// <summary>
		/// Gets the user identifier from the current provider.
		/// </summary>
		/// <returns>The user identifier.</returns>
		public static string GetUserID()
		{
			if(Provider != null)
			{
				return Provider.GetUserID();
			}

			return null;
		}

		/// <summary>
		/// Gets the name of the user from the current provider.
		/// </summary>
		/// <returns>The name of the user.</returns>
		public static string GetUserName()
		{
			if(Provider != null)
			{
				return Provider.GetUserName();
			}

			return null;
		}

		/// <summary>
		/// Shows the achievements UI of the current provider.
		/// </summary>
		public static void ShowAchievementsUI()
		{
			if(Provider != null)
			{
				Provider.ShowAchievementsUI();
			}
		}

		/// <summary>
		/// Shows the leaderboards UI of the current provider.
		/// </summary>
		public static void ShowLeaderboardsUI()
		{
			if(Provider != null)
			{
				Provider.ShowLeaderboardsUI();
			}
		}

		/// <summary>
		/// Submits a leaderboard score.
		/// </summary>
		/// <param name="leaderboardId">Leaderboard identifier.</param>
		/// <param name="score">Score.</param>
		public static void SubmitLeaderboardScore(string leaderboardId, long score)
		{
			if(Provider != null)
			{
				Provider.SubmitLeaderboardScore(leaderboardId, score);
			}
		}

		/// <summary>
		/// Submits an achievement.
		/// </summary>
		/// <param name="achievementID">Achievement identifier.</param>
		/// <param name="value">The met value or 1.</param>
		/// <param name="threshold">The achievement threshold.</param>
		public static void SubmitAchievement(string achievementID, int value = 1, int threshold = 1)
		{
			if(Provider != null)
			{
				Provider.SubmitAchievement(achievementID, value, threshold);
			}
		}

		/// <summary>
		/// Submits multi-step achievement progress by incrementing it.
		/// </summary>
		/// <param name="achievementID">Achievement identifier.</param>
		/// <param name="increment">Step.</param>
		public static void SubmitAchievementIncrement(string achievementID, int increment)
		{
			if(Provider != null)
			{
				Provider.SubmitAchievementIncrement(achievementID, increment);
			}
		}
	}
}
