// Stand-in for the Unity Analytics service (UnityEngine.Analytics): events are accepted and sent nowhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	/// <summary>Outcome of sending an analytics event.</summary>
	public enum AnalyticsResult
	{
		Ok
	}

	/// <summary>Sends custom analytics events.</summary>
	public static class Analytics
	{
		/// <summary>Accepts the event: Ok.</summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			return AnalyticsResult.Ok;
		}
	}
}
