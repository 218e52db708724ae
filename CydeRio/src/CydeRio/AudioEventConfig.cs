using System.Collections.Generic;
using SimpleJSON;

namespace CydeRio
{
	public class AudioEventConfig
	{
		public List<string> Clips = new List<string>();

		public bool Loop;

		/// <summary>
		/// A missing "loop" reads as false and missing "clips" leaves an empty list.
		/// </summary>
		public static AudioEventConfig ReadJSON(JSONNode node)
		{
			AudioEventConfig audioEventConfig = new AudioEventConfig();
			audioEventConfig.Loop = node["loop"].AsBool;
			JSONNode jSONNode = node["clips"];
			if (jSONNode != null)
			{
				foreach (JSONNode item in jSONNode.AsArray)
				{
					audioEventConfig.Clips.Add(item.Value);
				}
			}
			return audioEventConfig;
		}
	}
}
