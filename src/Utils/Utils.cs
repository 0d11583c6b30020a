using System;
using UnityEngine;
using LitJson;
using DalreLor.MyCiv;

namespace DalreLor.Shared.Utils
{
	/// <summary>
	/// Small helpers shared by the menu and the world.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// Log handler: errors, failed asserts and exceptions are appended to the error log file.
		/// </summary>
		public static void UnityLogCallback(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Error || type == LogType.Assert || type == LogType.Exception)
			{
				Global.WriteLog(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + type + " : " + condition + "\r\n" + stackTrace);
			}
		}

		/// <summary>
		/// Reads a JSON text into T (public fields by name; enums from their int values).
		/// </summary>
		public static T Deserialize<T>(string json)
		{
			return JsonMapper.ToObject<T>(json);
		}

		/// <summary>
		/// The point turned by the Euler angles (degrees) around the pivot.
		/// </summary>
		public static Vector3 RotateAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
		{
			return Quaternion.Euler(angles) * (point - pivot) + pivot;
		}

		/// <summary>
		/// The exception's message followed by those of its inner exceptions.
		/// </summary>
		public static string GetExceptionMessage(Exception ex)
		{
			string message = ex.Message;
			for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
			{
				message += " -> " + inner.Message;
			}
			return message;
		}
	}
}
