// Part of the Unity engine stand-in: animation curves (evaluated), animation, animator, audio and particles as plain state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}

		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	// Cubic Hermite segments between the keys, clamped outside them.
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_keys;

		public AnimationCurve() : this(new Keyframe[0]) { }
		public AnimationCurve(params Keyframe[] keys) { m_keys = keys.OrderBy(k => k.time).ToArray(); }

		public Keyframe[] keys { get { return (Keyframe[])m_keys.Clone(); } set { m_keys = value.OrderBy(k => k.time).ToArray(); } }
		public int length => m_keys.Length;
		public Keyframe this[int index] => m_keys[index];

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, slope), new Keyframe(timeEnd, valueEnd, slope, 0));
		}

		public float Evaluate(float time)
		{
			if (m_keys.Length == 0) return 0;
			if (time <= m_keys[0].time) return m_keys[0].value;
			var last = m_keys[m_keys.Length - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (m_keys[i].time < time) i++;
			Keyframe a = m_keys[i - 1], b = m_keys[i];
			float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	// Legacy animation: playing a clip lasts its length in scaled time.
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationClip> m_clips = new Dictionary<string, AnimationClip>();
		AnimationClip m_playing;
		float m_start;

		public AnimationClip clip { get; set; }
		public bool isPlaying => m_playing != null && Time.time - m_start < m_playing.length;

		public void AddClip(AnimationClip c, string newName) => m_clips[newName] = c;

		public bool Play() => clip != null ? Start(clip) : false;

		public bool Play(string animation)
		{
			if (m_clips.TryGetValue(animation, out var c) || (clip != null && clip.name == animation && (c = clip) != null)) return Start(c);
			Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found!");
			return false;
		}

		bool Start(AnimationClip c)
		{
			m_playing = c;
			m_start = Time.time;
			return true;
		}

		public void Stop() { m_playing = null; }
		public bool IsPlaying(string name) => isPlaying && m_playing.name == name;
	}

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		[NonSerialized] readonly HashSet<string> m_triggers = new HashSet<string>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool isInitialized => runtimeAnimatorController != null && isActiveAndEnabled;
		public float speed { get; set; } = 1;

		public void SetTrigger(string name) => m_triggers.Add(name);
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	// Playback is bookkeeping only: a clip plays for its length, nothing is heard.
	public class AudioSource : Behaviour
	{
		bool m_playing;
		float m_start;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool isPlaying => m_playing && clip != null && (loop || Time.time - m_start < clip.length);

		public void Play()
		{
			m_playing = true;
			m_start = Time.time;
		}

		public void Stop() { m_playing = false; }
	}

	public class ParticleSystem : Component
	{
		bool m_playing = true, m_emitting = true;

		public struct EmissionModule
		{
			internal ParticleSystem m_system;
			public bool enabled { get { return m_system.m_emitting; } set { m_system.m_emitting = value; } }
		}

		public EmissionModule emission => new EmissionModule { m_system = this };
		public bool isPlaying => m_playing;
		public void Play() { m_playing = true; }
		public void Stop() { m_playing = false; }
		public void Clear() { }
	}
}
