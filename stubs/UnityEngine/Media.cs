// Stand-in of Unity's AudioClip, AudioSource, Animator and ParticleSystem: not Unity, a plain
// replacement that keeps their state. Nothing is heard or drawn: the host reports what plays.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		[SerializeField] float m_Volume = 1;
		public float pitch = 1;
		public float panStereo;
		public bool loop;

		[System.NonSerialized] public float time;
		bool m_Playing;

		public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
		public bool isPlaying => m_Playing;

		public void Play() { m_Playing = null != clip; time = 0; }
		public void Stop() { m_Playing = false; time = 0; }

		internal void Advance(float deltaTime)
		{
			if (!m_Playing)
				return;
			// The clip plays at pitch times real time.
			time += deltaTime * pitch;
			if (time >= clip.length)
			{
				if (loop)
					time -= clip.length;
				else
					Stop();
			}
		}
	}

	public class Animator : Behaviour
	{
		/// <summary>
		/// Unity scales the Animator's playback by speed, but this stub only stores the value and
		/// nothing reads it.
		/// </summary>
		public float speed = 1;
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		HashSet<string> m_Triggers = new HashSet<string>();

		public float GetFloat(string name) => m_Floats.TryGetValue(name, out float value) ? value : 0;
		public void SetFloat(string name, float value) => m_Floats[name] = value;

		/// <summary>Moves toward the value, by deltaTime / dampTime of the gap.</summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(name);
			m_Floats[name] = dampTime > 0 ? current + (value - current) * Mathf.Clamp01(deltaTime / dampTime) : value;
		}

		/// <summary>For a trigger: whether it is set.</summary>
		public bool GetBool(string name) => m_Triggers.Contains(name);
		public void SetTrigger(string name) => m_Triggers.Add(name);
		public void ResetTrigger(string name) => m_Triggers.Remove(name);
	}

	public class ParticleSystem : Component
	{
		[SerializeField] Color m_StartColor = Color.white;
		bool m_Emitting;

		public bool isEmitting => m_Emitting;
		public MainModule main => new MainModule { m_System = this };
		/// <summary>
		/// Only this system starts emitting in this stub, while Unity's Play also plays its child
		/// particle systems by default.
		/// </summary>
		public void Play() => m_Emitting = true;
		public void Stop() => m_Emitting = false;

		public struct MainModule
		{
			internal ParticleSystem m_System;
			public MinMaxGradient startColor { get => new MinMaxGradient { color = m_System.m_StartColor }; set => m_System.m_StartColor = value.color; }
		}

		public struct MinMaxGradient
		{
			public Color color;
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
		}
	}
}
