// Stand-in for Unity's AudioSource: no sound is played.
namespace UnityEngine
{
	/// <summary>Plays a clip (silently here).</summary>
	public sealed class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1f;

		public void Play() { }

		public void Stop() { }
	}
}
