// Stand-in for Unity's ParticleSystem: no particles are simulated; a played system runs for its duration on the frame clock.
namespace UnityEngine
{
	/// <summary>A particle effect.</summary>
	public sealed class ParticleSystem : Component
	{
		bool _playing;
		float _start;

		/// <summary>Seconds a played system runs before it stops (Unity's default, 5).</summary>
		public float duration { get; } = 5f;
		/// <summary>Initial size of new particles.</summary>
		public float startSize { get; set; } = 1f;

		public bool isPlaying { get { return _playing && Time.time < _start + duration; } }
		public bool isStopped { get { return !isPlaying; } }

		public void Play()
		{
			_playing = true;
			_start = Time.time;
		}
	}
}
