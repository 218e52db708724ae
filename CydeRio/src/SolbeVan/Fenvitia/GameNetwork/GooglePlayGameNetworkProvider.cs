using UnityEngine;
using Prime31;

namespace SolbeVan.Fenvitia.GameNetwork
{
	/// <summary>
	/// Google play game network provider.
	/// </summary>
	public class GooglePlayGameNetworkProvider : AbstractGameNetworkProvider
	{
		/// <summary>
		/// Initialize the game network provider.
		/// </summary>
		public override void Initialize()
		{
			// Handlers are attached before the silent sign-in starts, so a result raised straight
			// away still reaches RaiseInitialized.
			GPGManager.authenticationSucceededEvent += delegate
			{
				RaiseInitialized();
			};

			GPGManager.authenticationFailedEvent += delegate(string error)
			{
				RaiseInitialized(error);
			};

			PlayGameServices.attemptSilentAuthentication();
		}

		/// <summary>
		/// Determines whether this instance is signed in.
		/// </summary>
		/// <returns><c>true</c> if this instance is signed in; otherwise, <c>false</c>.</returns>
		public override bool IsSignedIn()
		{
			return PlayGameServices.isSignedIn();
		}

		/// <summary>
		/// Null when signed out or when the service returns no local player.
		/// </summary>
		private GPGPlayerInfo GetPlayer()
		{
			if(IsSignedIn())
			{
				GPGPlayerInfo player = PlayGameServices.getLocalPlayerInfo();
				if(player != null)
				{
					return player;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the user identifier.
		/// </summary>
		/// <returns>The user identifier.</returns>
		public override string GetUserID()
		{
			GPGPlayerInfo player = GetPlayer();
			if(player != null)
			{
				return player.playerId;
			}

			return null;
		}

		/// <summary>
		/// Gets the name of the user.
		/// </summary>
		/// <returns>The name of the user.</returns>
		public override string GetUserName()
		{
			GPGPlayerInfo player = GetPlayer();
			if(player != null)
			{
				return player.name;
			}

			return null;
		}

		/// <summary>
		/// Shows the achievements UI.
		/// </summary>
		public override void ShowAchievementsUI()
		{
			// When signed out this starts the interactive sign-in instead, and the achievements
			// screen is not opened afterwards by this call.
			if(IsSignedIn())
			{
				PlayGameServices.showAchievements();
			}
			else
			{
				PlayGameServices.authenticate();
			}
		}

		/// <summary>
		/// Shows the leaderboards UI.
		/// </summary>
		public override void ShowLeaderboardsUI()
		{
			// When signed out this starts sign-in instead of opening the leaderboards.
			if(IsSignedIn())
			{
				PlayGameServices.showLeaderboards();
			}
			else
			{
				PlayGameServices.authenticate();
			}
		}

		/// <summary>
		/// Submits a leaderboard score.
		/// </summary>
		/// <param name="leaderboardId">Leaderboard identifier.</param>
		/// <param name="score">Score.</param>
		public override void SubmitLeaderboardScore(string leaderboardId, long score)
		{
			// Scores submitted while signed out are dropped, not queued for later.
			if(IsSignedIn())
			{
				PlayGameServices.submitScore(leaderboardId, score, string.Empty);
			}
		}

		/// <summary>
		/// Submits an achievement.
		/// </summary>
		/// <param name="achievementID">Achievement identifier.</param>
		/// <param name="value">The met value or 1.</param>
		/// <param name="threshold">The achievement threshold.</param>
		public override void SubmitAchievement(string achievementID, int value = 1, int threshold = 1)
		{
			// Unlocks only once value reaches threshold: 3 of 5 does nothing, while 5 of 5 or 6 of
			// 5 unlocks.
			if(IsSignedIn() && (value >= threshold))
			{
				PlayGameServices.unlockAchievement(achievementID, true);
			}
		}

		/// <summary>
		/// Submits multi-step achievement progress by incrementing it.
		/// </summary>
		/// <param name="achievementID">Achievement identifier.</param>
		/// <param name="increment">Step.</param>
		public override void SubmitAchievementIncrement(string achievementID, int increment)
		{
			// Increments made while signed out are lost.
			if(IsSignedIn())
			{
				PlayGameServices.incrementAchievement(achievementID, increment);
			}
		}
	}
}
