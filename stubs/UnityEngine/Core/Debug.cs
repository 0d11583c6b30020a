// Stand-in for UnityEngine.Debug: log lines go to standard output and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Write(message, "", LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Write(message, "", LogType.Warning);
		}

		public static void LogError(object message)
		{
			Write(message, Environment.StackTrace, LogType.Error);
		}

		/// <summary>Logs an exception as Unity does: "Type: message" with its stack trace.</summary>
		public static void LogException(Exception exception)
		{
			Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		static void Write(object message, string stackTrace, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(text);
			Application.RaiseLog(text, stackTrace, type);
		}
	}
}
