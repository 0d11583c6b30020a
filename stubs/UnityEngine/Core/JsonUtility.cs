// Stand-in for UnityEngine.JsonUtility: writes an object's public fields as JSON.
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		/// <summary>The object's public fields as JSON.</summary>
		public static string ToJson(object obj)
		{
			return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
		}
	}
}
