// Stand-in for UnityEngine.AudioSource and AudioClip (Unity engine): nothing is heard. A source keeps
// clip/volume/mute/loop; isPlaying is true from Play() until the clip's length has passed (unscaled time)
// or Stop(), always while looping. PlayOneShot plays nothing audible.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] private bool m_Playing;
		[NonSerialized] private float m_StartedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying =>
			m_Playing && clip != null && (loop || Time.unscaledTime - m_StartedAt < clip.length);

		public float time
		{
			get { return isPlaying ? (Time.unscaledTime - m_StartedAt) % System.Math.Max(clip.length, 1e-6f) : 0f; }
			set { m_StartedAt = Time.unscaledTime - value; }
		}

		public void Play()
		{
			m_Playing = true;
			m_StartedAt = Time.unscaledTime;
		}

		public void Stop() => m_Playing = false;

		public void PlayOneShot(AudioClip clip) { }

		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
