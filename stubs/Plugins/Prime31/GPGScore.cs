// Stand-in for the Prime31 Google Play Game Services plug-in's leaderboard score record.
namespace Prime31
{
	public class GPGScore
	{
		public string leaderboardId;
		public string playerId;
		public long value;
	}
}
