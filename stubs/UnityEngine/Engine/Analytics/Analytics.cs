// Stand-in for UnityEngine.Analytics: sends nothing; every event reports that analytics is off.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok = 0,
		NotInitialized = 1,
		AnalyticsDisabled = 2,
		TooManyItems = 3,
		SizeLimitReached = 4,
		TooManyRequests = 5,
		InvalidData = 6,
		UnsupportedPlatform = 7
	}

	public static class Analytics
	{
		/// <summary>
		/// Sends nothing and always reports AnalyticsDisabled, unlike Unity, which queues the
		/// event.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return AnalyticsResult.AnalyticsDisabled;
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			return AnalyticsResult.AnalyticsDisabled;
		}
	}
}
