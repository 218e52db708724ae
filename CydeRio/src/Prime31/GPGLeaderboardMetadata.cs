/*
 * Plain public fields for one leaderboard's title, order, identifier and icon address.
 */
namespace Prime31
{
	public class GPGLeaderboardMetadata
	{
		public string title;
		public double order;
		public string leaderboardId;
		public string iconUrl;
	}
}
