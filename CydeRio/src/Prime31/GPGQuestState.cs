/*
 * Six quest states, from Upcoming 0 through Failed 5.
 */
using UnityEngine;

namespace Prime31
{
	public enum GPGQuestState
	{
		Upcoming,
		Open,
		Accepted,
		Completed,
		Expired,
		Failed
	}
}
