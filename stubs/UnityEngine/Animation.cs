// Part of the Unity engine stand-in: animation curves (evaluated), animation, animator, audio and particles as plain state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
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
		AnimationClip m_playing;
		float m_start;

		public AnimationClip clip { get; set; }
		public bool isPlaying => m_playing != null && Time.time - m_start < m_playing.length;

		public bool Play() => clip != null ? Start(clip) : false;

		public bool Play(string animation)
		{
			// Only the clip property is looked up, whereas Unity finds any animation state added
			// to the component by that name.
			if (clip != null && clip.name == animation) return Start(clip);
			Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found!");
			return false;
		}

		bool Start(AnimationClip c)
		{
			m_playing = c;
			m_start = Time.time;
			return true;
		}
	}

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		[NonSerialized] readonly HashSet<string> m_triggers = new HashSet<string>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool isInitialized => runtimeAnimatorController != null && isActiveAndEnabled;

		/// <summary>
		/// Triggers are only collected and never reset, and no state machine reacts to them, unlike
		/// Unity, where a trigger drives transitions.
		/// </summary>
		public void SetTrigger(string name) => m_triggers.Add(name);
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	// Playback is bookkeeping only: a clip plays for its length, nothing is heard; each clip played writes a log line.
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
			if (clip != null) Debug.Log("Audio: " + clip.name + (loop ? " (loop)" : "") + (mute ? " (muted)" : "") + " at volume " + volume);
		}

		public void Stop() { m_playing = false; }
	}

	public class ParticleSystem : Component
	{
		bool m_emitting = true;

		public struct EmissionModule
		{
			internal ParticleSystem m_system;
			public bool enabled { get { return m_system.m_emitting; } set { m_system.m_emitting = value; } }
		}

		public EmissionModule emission => new EmissionModule { m_system = this };
	}
}
