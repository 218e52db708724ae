using UnityEngine;

namespace SolbeVan.Fenvitia.GameNetwork
{
	/// <summary>
	/// Class to allow for empty initialization of game network provider in case of testing.
	/// </summary>
	public class DummyGameNetworkProvider : AbstractGameNetworkProvider
	{
		/// <summary>
		/// Nothing in this class ever sets these fields, so this provider always reports signed out
		/// with no user.
		/// </summary>
		private bool _isSignedIn = false;
		private string _userID = null;

		/// <summary>
		/// Initialize the game network provider.
		/// </summary>
		public override void Initialize()
		{
			// Reports success synchronously, so OnInitialized must be subscribed before Initialize
			// is called or the result is missed.
			RaiseInitialized(null);
		}

		/// <summary>
		/// Determines whether this instance is signed in.
		/// </summary>
		/// <returns><c>true</c> if this instance is signed in; otherwise, <c>false</c>.</returns>
		public override bool IsSignedIn()
		{
			return _isSignedIn;
		}

		/// <summary>
		/// Gets the user identifier.
		/// </summary>
		/// <returns>The user identifier.</returns>
		public override string GetUserID()
		{
			return _userID;
		}

		/// <summary>
		/// Gets the name of the user.
		/// </summary>
		/// <returns>The name of the user.</returns>
		public override string GetUserName()
		{
			// With no user identifier there is no name either; otherwise the name is the
			// identifier prefixed with "UserName".
			if(!string.IsNullOrEmpty(_userID))
			{
				return "UserName" + _userID;
			}

			return null;
		}

		/// <summary>
		/// Shows the achievements UI.
		/// </summary>
		public override void ShowAchievementsUI()
		{
			// The UI calls only log a warning, and the submit methods below discard their input
			// without any report.
			UnityEngine.Debug.LogWarning("DummyGameNetworkProvider does not support ShowAchievementsUI");
		}

		/// <summary>
		/// Shows the leaderboards UI.
		/// </summary>
		public override void ShowLeaderboardsUI()
		{
			UnityEngine.Debug.LogWarning("DummyGameNetworkProvider does not support ShowLeaderboardsUI");
		}

		/// <summary>
		/// Submits a leaderboard score.
		/// </summary>
		/// <param name="leaderboardId">Leaderboard identifier.</param>
		/// <param name="score">Score.</param>
		public override void SubmitLeaderboardScore(string leaderboardId, long score)
		{
		}

		/// <summary>
		/// Submits an achievement.
		/// </summary>
		/// <param name="achievementID">Achievement identifier.</param>
		/// <param name="value">The met value or 1.</param>
		/// <param name="threshold">The achievement threshold.</param>
		public override void SubmitAchievement(string achievementID, int value = 1, int threshold = 1)
		{
		}

		/// <summary>
		/// Submits multi-step achievement progress by incrementing it.
		/// </summary>
		/// <param name="achievementID">Achievement identifier.</param>
		/// <param name="increment">Step.</param>
		public override void SubmitAchievementIncrement(string achievementID, int increment)
		{
		}
	}
}
