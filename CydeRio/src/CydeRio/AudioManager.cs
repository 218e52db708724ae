/*
 * Plays sounds by event name through AudioPlayer, using clip lists loaded from the sound_config
 * resource. Mute settings are mirrored into PersistenceManager so they persist.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace CydeRio
{
	public static class AudioManager
	{
		private static Dictionary<string, AudioEventConfig> _eventConfig = new Dictionary<string, AudioEventConfig>();

		public static void Initialize()
		{
			// The config and mute settings are applied only if AudioPlayer starts up successfully.
			// Otherwise the event table stays empty.
			if (AudioPlayer.Initialize("Audio", 10))
			{
				LoadSoundConfig();
				AudioPlayer.MuteSounds = !PersistenceManager.Instance.IsSoundEffectsOn;
				AudioPlayer.MuteMusic = !PersistenceManager.Instance.IsMusicOn;
			}
		}

		/// <summary>
		/// Returns the new on state. When music was muted it is unmuted, and both the stored flag
		/// and the result become true.
		/// </summary>
		public static bool ToggleMusic()
		{
			bool wasMuted = AudioPlayer.MuteMusic;
			AudioPlayer.MuteMusic = !wasMuted;
			PersistenceManager.Instance.IsMusicOn = wasMuted;
			return wasMuted;
		}

		public static bool ToggleSoundEffects()
		{
			bool wasMuted = AudioPlayer.MuteSounds;
			AudioPlayer.MuteSounds = !wasMuted;
			PersistenceManager.Instance.IsSoundEffectsOn = wasMuted;
			return wasMuted;
		}

		private static void LoadSoundConfig()
		{
			TextAsset textAsset = Resources.Load<TextAsset>("sound_config");
			if (textAsset == null)
			{
				return;
			}
			// A later entry with the same name replaces an earlier one.
			JSONNode root = JSON.Parse(textAsset.text);
			JSONArray eventConfigs = root["eventConfig"].AsArray;
			foreach (JSONNode item in eventConfigs)
			{
				string eventName = item["name"].Value;
				AudioEventConfig audioEventConfig = AudioEventConfig.ReadJSON(item);
				_eventConfig[eventName] = audioEventConfig;
			}
			Resources.UnloadAsset(textAsset);
		}

		public static void PlayRandomlyMusicClips(string name)
		{
			// The name must be an event loaded from sound_config, because the dictionary lookup
			// throws otherwise.
			AudioEventConfig audioEventConfig = _eventConfig[name];
			AudioPlayer.PlayRandomlyMusicClips(audioEventConfig.Clips);
		}

		private static string GetSoundEvent(string name)
		{
			AudioEventConfig audioEventConfig = _eventConfig[name];
			string result = null;
			if (audioEventConfig == null || audioEventConfig.Clips.Count == 0)
			{
				Debug.LogError("could not find clip event " + name);
			}
			else if (audioEventConfig.Clips.Count == 1)
			{
				result = audioEventConfig.Clips[0];
			}
			else
			{
				// Random.Range with int bounds excludes the maximum, so the index runs from 0 to
				// Count-1.
				result = audioEventConfig.Clips[Random.Range(0, audioEventConfig.Clips.Count)];
			}
			return result;
		}

		public static AudioSource PlaySoundEvent(string name)
		{
			AudioEventConfig audioEventConfig = _eventConfig[name];
			string soundEvent = GetSoundEvent(name);
			// "LastPieceEffect" always goes through PlaySound with the extra flag, even if its
			// config loops. Other looping events play on the music channel.
			if ("LastPieceEffect".Equals(name))
			{
				return AudioPlayer.PlaySound(soundEvent, true);
			}
			if (audioEventConfig.Loop)
			{
				return AudioPlayer.PlayMusic(soundEvent, true);
			}
			return AudioPlayer.PlaySound(soundEvent);
		}

		public static void PlayClick()
		{
			AudioPlayer.PlaySound("Click");
		}

		public static void PlayClickDenied()
		{
			AudioPlayer.PlaySound("ClickNo");
		}
	}
}
