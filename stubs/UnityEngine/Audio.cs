// Stand-in for UnityEngine audio (Unity 5.4 API): AudioSource, AudioClip, AudioRolloffMode. Plain: no sound is made;
// a source keeps its settings, Play marks it playing until Stop or Pause.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public sealed class AudioClip : Object
	{
		internal AudioClip() { }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float spatialBlend;
		public float spread;
		public float time;
		[SerializeField] private float _volume = 1f;
		private bool playing;

		public float volume { get { return _volume; } set { _volume = System.Math.Clamp(value, 0f, 1f); } }
		public bool isPlaying { get { return playing; } }

		public void Play() { playing = true; }
		public void Pause() { playing = false; }
		public void Stop() { playing = false; time = 0; }
	}
}
