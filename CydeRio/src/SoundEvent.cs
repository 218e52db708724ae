using UnityEngine;

public class SoundEvent
{
	private string _name;
	private AudioSource _audioSource;

	public SoundEvent(string name)
	{
		_name = name;
	}
	
	public bool IsPlaying
	{
		get
		{
			return _audioSource != null && _audioSource.isPlaying;
		}
	}
	
	public void Play()
	{
		_audioSource = CydeRio.AudioManager.PlaySoundEvent(_name);
	}
	
	public void Stop(bool fadeOut)
	{
		// Does nothing before Play.
		if( _audioSource != null )
		{
			// Fades from current volume to zero over 0.5 seconds, then stops the source; without
			// fade out it stops at once.
			if( fadeOut )
			{
				LeanTween.value(AudioPlayer.Instance.gameObject, _audioSource.volume, 0f, 0.5f).setOnUpdate(SetVolume).setOnComplete(Stop);
			}
			else
			{
				Stop();
			}
		}
	}
	
	private void SetVolume(float volume)
	{
		_audioSource.volume = volume;
	}
	
	private void Stop()
	{
		_audioSource.Stop();
	}
}
