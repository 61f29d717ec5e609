// Stand-in for Unity's particle components: ParticleSystem (Shuriken) and the legacy ParticleEmitter.
// No particles are simulated; the systems keep their settings and their play state and time.
namespace UnityEngine
{
	/// <summary>Playing from the start (as with play-on-awake); each frame its time advances, and a
	/// non-looping system stops once its duration has passed.</summary>
	public class ParticleSystem : Component
	{
		private bool _playing = true;

		public float duration = 5f;
		public bool loop;
		public float time;
		public float playbackSpeed = 1f;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public float startLifetime = 5f;
		public float startSize = 1f;

		public bool isPlaying { get { return _playing; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (!p._playing && p.time >= p.duration) p.time = 0f;
				p._playing = true;
			}
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren)) { p._playing = false; p.time = 0f; }
		}

		/// <summary>Removes the live particles; as none are simulated, the play state is unchanged.</summary>
		public void Clear() { }

		/// <summary>Steps the system by t seconds by hand (from the start if restart) and leaves it paused.</summary>
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (restart) p.time = 0f;
				p.Advance(t);
				p._playing = false;
			}
		}

		protected internal override void EngineTick()
		{
			if (_playing) Advance(Time.deltaTime * playbackSpeed);
		}

		private void Advance(float t)
		{
			time += t;
			if (time < duration) return;
			if (loop) time = duration > 0f ? time % duration : 0f;
			else { time = duration; _playing = false; }
		}

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}

	/// <summary>Legacy particle emitter: only its emit switch.</summary>
	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}
}
