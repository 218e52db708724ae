// Stand-in for the Prime31 Google Play Game Services plug-in's player record.
namespace Prime31
{
	public class GPGPlayerInfo
	{
		public string playerId;
		public string name;
	}
}
