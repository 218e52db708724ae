/*
 * Unknown is -1, so NotInvited is 0 and the default, and Unresponsive ends at 6.
 */
using UnityEngine;

public enum GPGTurnBasedParticipantStatus
{
	Unknown = -1,
	NotInvited,
	Invited,
	Joined,
	Declined,
	Left,
	Finished,
	Unresponsive
}
