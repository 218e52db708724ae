using UnityEngine;

/// <summary>
/// Numbered 0 to 5 in listed order, so AutoMatching is the default value.
/// </summary>
public enum GPGTurnBasedMatchStatus
{
	/// <summary>
	/// The match is finding an opponent via auto-match
	/// </summary>
	AutoMatching,

	/// <summary>
	/// The match is active and playing or waiting for players
	/// </summary>
	Active,

	/// <summary>
	/// The match is complete
	/// </summary>
	Complete,

	/// <summary>
	/// The match was canceled
	/// </summary>
	Canceled,

	/// <summary>
	/// The match expired
	/// </summary>
	Expired,

	/// <summary>
	/// The match was deleted
	/// </summary>
	Deleted
}
