// Stand-in for UnityEngine.Time: the frame clock, advancing a fixed step per frame.
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Seconds since the start (or the last Engine.Reset), at the beginning of this frame.</summary>
		public static float time
		{
			get { return (float)Engine.time; }
		}

		/// <summary>The fixed length of a frame: 1/30 s.</summary>
		public static float deltaTime
		{
			get { return 1f / 30f; }
		}
	}
}
