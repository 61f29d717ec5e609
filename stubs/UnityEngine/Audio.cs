// Stand-in for Unity's audio: AudioClip, AudioSource and AudioListener. No sound is made; a source keeps its
// settings and plays its clip for the clip's length (forever when looping).
namespace UnityEngine
{
	/// <summary>A sound asset. Clips here carry no samples; length is in seconds.</summary>
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		private bool _playing;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public float dopplerLevel = 1f;
		/// <summary>Playback position in seconds.</summary>
		public float time;

		public bool isPlaying { get { return _playing; } }

		public void Play()
		{
			time = 0f;
			_playing = clip != null && (loop || clip.length > 0f);
		}

		public void Stop() { _playing = false; time = 0f; }

		public void Pause() { _playing = false; }

		protected internal override void EngineTick()
		{
			if (!_playing) return;
			if (clip == null) { _playing = false; return; }
			time += Time.unscaledDeltaTime * pitch;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else if (!loop) Stop();
		}
	}

	/// <summary>The component that marks where sound is heard from (only its enabled switch is used).</summary>
	public class AudioListener : Behaviour { }
}
