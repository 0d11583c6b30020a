// Stand-in for UnityEngine.Application (paths, platform, log callback) with RuntimePlatform and SystemLanguage.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Russian = 30,
		Spanish = 34
	}

	public static class Application
	{
		/// <summary>Handler of log messages: text, stack trace and kind.</summary>
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Raised for every Debug log line.</summary>
		public static event LogCallback logMessageReceived;

		/// <summary>Where the game keeps its saves and settings: $PERSISTENT_DATA_PATH, else ~/.local/share/hexgame (made if missing).</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "hexgame");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>The build output's Assets folder (scene data and Resources).</summary>
		public static string dataPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		/// <summary>The frame rate asked for (frames here run on demand).</summary>
		public static int targetFrameRate { get; set; } = -1;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		internal static void ClearHandlers()
		{
			logMessageReceived = null;
		}
	}
}
