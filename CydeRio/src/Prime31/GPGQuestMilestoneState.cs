/*
 * Milestone states in order: NotCompleted 0, CompletedNotClaimed 1, Claimed 2.
 */
using UnityEngine;

namespace Prime31
{
	public enum GPGQuestMilestoneState
	{
		NotCompleted,
		CompletedNotClaimed,
		Claimed
	}
}
