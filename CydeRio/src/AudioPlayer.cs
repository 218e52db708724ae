using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays clips from a Resources folder: sounds on a fixed number of channels, and one music
/// channel that can keep picking random clips from a list. Muted channels still play, silently.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
	public static AudioPlayer Instance;

	private static bool _muteSounds;
	private static bool _muteMusic;

	private string _folder;
	private List<AudioSource> _soundChannels = new List<AudioSource>();
	private int _nextChannel;
	private AudioSource _musicChannel;
	private List<string> _randomMusicClips;

	/// <summary>
	/// Creates the player once (it survives scene loads); later calls keep it. True when a player
	/// exists.
	/// </summary>
	public static bool Initialize(string resourceFolder, int channels)
	{
		if (Instance == null)
		{
			GameObject gameObject = new GameObject("AudioPlayer");
			DontDestroyOnLoad(gameObject);
			Instance = gameObject.AddComponent<AudioPlayer>();
			Instance._folder = resourceFolder;
			for (int i = 0; i < channels; i++)
			{
				Instance._soundChannels.Add(gameObject.AddComponent<AudioSource>());
			}
			Instance._musicChannel = gameObject.AddComponent<AudioSource>();
			MuteSounds = _muteSounds;
			MuteMusic = _muteMusic;
		}
		return Instance != null;
	}

	public static bool MuteSounds
	{
		get { return _muteSounds; }
		set
		{
			_muteSounds = value;
			if (Instance != null)
			{
				foreach (AudioSource channel in Instance._soundChannels)
				{
					channel.mute = value;
				}
			}
		}
	}

	public static bool MuteMusic
	{
		get { return _muteMusic; }
		set
		{
			_muteMusic = value;
			if (Instance != null)
			{
				Instance._musicChannel.mute = value;
			}
		}
	}

	public static AudioSource PlaySound(string clipName)
	{
		return PlaySound(clipName, false);
	}

	/// <summary>
	/// Plays on the next channel, taking a silent one first. With restart, a channel already
	/// playing this clip starts it over instead. Null if the clip does not exist.
	/// </summary>
	public static AudioSource PlaySound(string clipName, bool restart)
	{
		AudioClip clip = LoadClip(clipName);
		if (clip == null)
		{
			return null;
		}
		List<AudioSource> channels = Instance._soundChannels;
		AudioSource channel = null;
		if (restart)
		{
			channel = channels.Find(c => c.isPlaying && c.clip == clip);
		}
		if (channel == null)
		{
			channel = channels.Find(c => !c.isPlaying);
		}
		if (channel == null)
		{
			channel = channels[Instance._nextChannel];
			Instance._nextChannel = (Instance._nextChannel + 1) % channels.Count;
		}
		channel.clip = clip;
		channel.loop = false;
		channel.volume = 1f;
		channel.Play();
		return channel;
	}

	/// <summary>
	/// Replaces what the music channel plays and stops any random music.
	/// </summary>
	public static AudioSource PlayMusic(string clipName, bool loop)
	{
		AudioClip clip = LoadClip(clipName);
		if (clip == null)
		{
			return null;
		}
		Instance._randomMusicClips = null;
		return Instance.PlayOnMusicChannel(clip, loop);
	}

	public static void PlayRandomlyMusicClips(params string[] clipNames)
	{
		PlayRandomlyMusicClips(new List<string>(clipNames));
	}

	/// <summary>
	/// Plays one of the clips, and another one each time a clip ends.
	/// </summary>
	public static void PlayRandomlyMusicClips(List<string> clipNames)
	{
		if (Instance == null || clipNames.Count == 0)
		{
			return;
		}
		Instance._randomMusicClips = clipNames;
		Instance.PlayRandomMusicClip();
	}

	private void Update()
	{
		if (_randomMusicClips != null && !_musicChannel.isPlaying)
		{
			PlayRandomMusicClip();
		}
	}

	private void PlayRandomMusicClip()
	{
		AudioClip clip = LoadClip(_randomMusicClips[Random.Range(0, _randomMusicClips.Count)]);
		if (clip == null)
		{
			_randomMusicClips = null;
			return;
		}
		PlayOnMusicChannel(clip, false);
	}

	private AudioSource PlayOnMusicChannel(AudioClip clip, bool loop)
	{
		_musicChannel.clip = clip;
		_musicChannel.loop = loop;
		_musicChannel.volume = 1f;
		_musicChannel.Play();
		return _musicChannel;
	}

	private static AudioClip LoadClip(string clipName)
	{
		if (Instance == null || string.IsNullOrEmpty(clipName))
		{
			return null;
		}
		AudioClip clip = Resources.Load<AudioClip>(Instance._folder + "/" + clipName);
		if (clip == null)
		{
			Debug.LogWarning("AudioPlayer could not find clip " + clipName);
		}
		return clip;
	}
}
