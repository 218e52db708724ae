using UnityEngine;

/// <summary>
/// Invited is 0 and is therefore the default value.
/// </summary>
public enum GPGTurnBasedUserMatchStatus
{
	/// <summary>
	/// The user has been invited to the match
	/// </summary>
	Invited,

	/// <summary>
	/// The user is awaiting their turn
	/// </summary>
	AwaitingTurn,

	/// <summary>
	/// It is this users turn
	/// </summary>
	YourTurn,

	/// <summary>
	/// The match is completed
	/// </summary>
	MatchCompleted
}
