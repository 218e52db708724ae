/*
 * Two policies with explicit values 3 and 2; a default 0 matches neither.
 */
using UnityEngine;

namespace Prime31
{
	public enum GPGSnapshotConflictPolicy
	{
		MostRecentlyModified = 3,
		LastKnownGood = 2
	}
}
