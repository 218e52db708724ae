/*
 * Holds one sound event's clip names and loop flag, parsed from a JSON node that has "loop" and an
 * optional "clips" array.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace CydeRio
{
	public class AudioEventConfig
	{
		public List<string> Clips = new List<string>();

		public bool Loop;

		public static AudioEventConfig ReadJSON(JSONNode node)
		{
			AudioEventConfig audioEventConfig = new AudioEventConfig();
			audioEventConfig.Loop = node["loop"].AsBool;
			JSONNode clips = node["clips"];
			if (clips != null)
			{
				// Keeps the clips in array order; GetSoundEvent picks among them by index.
				foreach (JSONNode item in clips.AsArray)
				{
					audioEventConfig.Clips.Add(item.Value);
				}
			}
			return audioEventConfig;
		}
	}
}
