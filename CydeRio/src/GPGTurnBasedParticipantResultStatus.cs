/*
 * Six participant result values, Win 0 through Disagreed 5.
 */
using UnityEngine;

public enum GPGTurnBasedParticipantResultStatus
{
	Win,
	Loss,
	Tie,
	None,
	Disconnect,
	Disagreed
}
