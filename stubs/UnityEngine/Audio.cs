// Stand-in for Unity's audio: AudioClip, AudioSource and AudioListener. No sound is made; a source keeps its
// settings and whether it plays.
namespace UnityEngine
{
	/// <summary>A sound asset. Clips here carry no samples, so they last no time.</summary>
	public class AudioClip : Object
	{
		public float length { get { return 0f; } }
	}

	/// <summary>Plays its clip: a looping clip plays until stopped, any other ends at once (it has no samples).</summary>
	public class AudioSource : Behaviour
	{
		private bool _playing;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public float dopplerLevel = 1f;

		public bool isPlaying { get { return _playing && clip != null; } }

		public void Play() { _playing = loop && clip != null; }

		public void Stop() { _playing = false; }

		public void Pause() { _playing = false; }
	}

	/// <summary>The component that marks where sound is heard from (only its enabled switch is used).</summary>
	public class AudioListener : Behaviour { }
}
