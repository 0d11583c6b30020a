// Stand-in for Unity's AudioSource and AudioClip: no sound is played; a source plays for its clip's length on the frame clock.
namespace UnityEngine
{
	/// <summary>A sound asset.</summary>
	public sealed class AudioClip : Object
	{
		/// <summary>Length in seconds.</summary>
		public float length { get; set; }
	}

	/// <summary>Plays a clip (silently here).</summary>
	public sealed class AudioSource : Behaviour
	{
		bool _playing;
		float _start;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		/// <summary>True from Play until Stop or until the clip's length has passed (for ever when looping).</summary>
		public bool isPlaying
		{
			get { return _playing && (loop || (clip != null && Time.time < _start + clip.length)); }
		}

		public void Play()
		{
			_playing = true;
			_start = Time.time;
		}

		public void Stop() { _playing = false; }
	}
}
