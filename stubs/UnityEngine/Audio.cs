// Stand-in for Unity's AudioClip and AudioSource (UnityEngine): a source plays for its clip's length, nothing is heard.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		internal AudioClip(float length) { this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		[NonSerialized] bool playing, paused;
		[NonSerialized] float position;

		public bool isPlaying { get { return playing && !paused; } }
		public float time { get { return position; } set { position = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f; } }

		public void Play() { if (clip != null) { playing = true; paused = false; } }
		public void Stop() { playing = paused = false; position = 0f; }
		public void Pause() { paused = true; }

		// Playback runs in real time scaled by pitch, not by Time.timeScale; it ends at the clip's end unless looping.
		internal override void EngineLateUpdate()
		{
			if (!playing) return;
			if (!enabled || clip == null) { Stop(); return; }
			if (paused) return;
			position += Time.unscaledDeltaTime * Math.Abs(pitch);
			if (position < clip.length) return;
			if (loop && clip.length > 0f) position %= clip.length;
			else Stop();
		}
	}
}
