/*
 * Explicit values skip 0, so a default-initialised value matches no named member.
 */
using UnityEngine;

namespace Prime31
{
	public enum GPGLeaderboardTimeScope
	{
		Unknown = -1,
		Today = 1,
		ThisWeek = 2,
		AllTime = 3
	}
}
