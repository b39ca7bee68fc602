// Stand-in for Unity's ParticleSystem and Animator (UnityEngine): they keep their state; no particle is simulated or drawn.
namespace UnityEngine
{
	// Plays until stopped, or, when not looping, until its duration plus the particles' lifetime has passed.
	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public bool enableEmission = true;
		public bool loop = true;
		public float duration = 5f;
		public float startLifetime = 5f;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float elapsed;

		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		public void Play(bool withChildren = true)
		{
			playing = true;
			elapsed = 0f;
			if (withChildren)
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
					if (child != this) child.Play(false);
		}
		public void Clear() { }

		internal override void EngineLateUpdate()
		{
			if (!playing) return;
			elapsed += Time.deltaTime;
			if (!loop && elapsed >= duration + startLifetime) playing = false;
		}
	}

	public class Animator : Behaviour
	{
		[System.NonSerialized] string state = "";
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { state = stateName; }
	}
}
