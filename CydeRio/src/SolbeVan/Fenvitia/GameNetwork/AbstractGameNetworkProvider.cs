using UnityEngine;
using System.Diagnostics;

namespace SolbeVan.Fenvitia.GameNetwork
{
	/// <summary>
	/// Abstract game network provider.
	/// </summary>
	public abstract class AbstractGameNetworkProvider
	{
		/// <summary>
		/// This event is raised in case of successfull or unsuccesfull initialization.
		/// </summary>
		public event System.Action<string> OnInitialized;
		/// <summary>
		/// A null error means initialization succeeded; any other value is the failure message
		/// passed on to listeners.
		/// </summary>
		protected void RaiseInitialized(string error = null)
		{
			// With no subscribers the event field is null, so raising it unchecked would throw.
			if(OnInitialized != null)
			{
				OnInitialized(error);
			}
		}

		/// <summary>
		/// Initialize the game network provider.
		/// </summary>
		public abstract void Initialize();

		/// <summary>
		/// Determines whether this instance is signed in to the game network.
		/// </summary>
		/// <returns><c>true</c> if this instance is signed in; otherwise, <c>false</c>.</returns>
		public abstract bool IsSignedIn();

		/// <summary>
		/// Gets the user identifier.
		/// </summary>
		/// <returns>The user identifier.</returns>
		public virtual string GetUserID()
		{
			// Null means the provider cannot supply an identifier; callers must handle it.
			return null;
		}
		
		/// <summary>
		/// Gets the name of the user.
		/// </summary>
		/// <returns>The user name.</returns>
		public virtual string GetUserName()
		{
			return null;
		}

		/// <summary>
		/// Shows the achievements UI.
		/// </summary>
		public abstract void ShowAchievementsUI();

		/// <summary>
		/// Shows the leaderboards UI.
		/// </summary>
		public abstract void ShowLeaderboardsUI();

		/// <summary>
		/// Submits a leaderboard score.
		/// </summary>
		/// <param name="leaderboardId">Leaderboard identifier.</param>
		/// <param name="score">Score.</param>
		public abstract void SubmitLeaderboardScore(string leaderboardId, long score);

		/// <summary>
		/// Submits an achievement.
		/// </summary>
		/// <param name="achievementID">Achievement identifier.</param>
		/// <param name="value">The met value or 1.</param>
		/// <param name="threshold">The achievement threshold.</param>
		public abstract void SubmitAchievement(string achievementID, int value = 1, int threshold = 1);

		/// <summary>
		/// Submits multi-step achievement progress by incrementing it.
		/// </summary>
		/// <param name="achievementID">Achievement identifier.</param>
		/// <param name="increment">Step.</param>
		public abstract void SubmitAchievementIncrement(string achievementID, int increment);

		#region Logging
		/// <summary>
		/// Calls to this method, including building the argument string, are compiled out unless
		/// GAME_NETWORK_LOGGING_ENABLED is defined where the call is compiled.
		/// </summary>
		[Conditional("GAME_NETWORK_LOGGING_ENABLED")]
		public void Log(string log)
		{
			UnityEngine.Debug.Log(log);
		}
		#endregion
	}
}
