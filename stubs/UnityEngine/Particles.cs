// Stand-in for Unity's particle components: ParticleSystem (Shuriken) and the legacy ParticleEmitter.
// No particles are simulated; the systems keep their settings and their play state and time.
namespace UnityEngine
{
	/// <summary>Playing from the start (as with play-on-awake); each frame its time advances, and the system
	/// stops once its duration has passed.</summary>
	public class ParticleSystem : Component
	{
		private bool _playing = true;

		public float duration = 5f;
		public float time;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public float startLifetime = 5f;
		public float startSize = 1f;

		public bool isPlaying { get { return _playing; } }

		/// <summary>Plays this system and those under it.</summary>
		public void Play()
		{
			foreach (ParticleSystem p in Systems(true))
			{
				if (!p._playing && p.time >= p.duration) p.time = 0f;
				p._playing = true;
			}
		}

		/// <summary>Stops this system and those under it.</summary>
		public void Stop()
		{
			foreach (ParticleSystem p in Systems(true)) { p._playing = false; p.time = 0f; }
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
			if (_playing) Advance(Time.deltaTime);
		}

		private void Advance(float t)
		{
			time += t;
			if (time < duration) return;
			time = duration;
			_playing = false;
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
