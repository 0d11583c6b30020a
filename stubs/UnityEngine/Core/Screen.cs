// Stand-in for UnityEngine.Screen, ScreenOrientation and SystemInfo: a fixed 1024x768 display.
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Portrait = 1,
		LandscapeLeft = 3,
		Landscape = 3
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768 here; Unity reports the actual screen or window size.
		/// </summary>
		public static int width
		{
			get { return 1024; }
		}

		public static int height
		{
			get { return 768; }
		}

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;

		public static bool autorotateToLandscapeLeft { get; set; } = true;

		public static bool autorotateToLandscapeRight { get; set; } = true;

		public static bool autorotateToPortrait { get; set; } = true;

		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
	}

	public static class SystemInfo
	{
		/// <summary>The operating system's name and version.</summary>
		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}
	}
}
