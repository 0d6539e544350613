// Stand-in for Unity Analytics (UnityEngine.Cloud.Analytics): events are printed to Runtime.Output instead of sent.
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized }

	public static class UnityAnalytics
	{
		static bool started;

		/// <summary>
		/// appId is ignored here; Unity's SDK uses it to identify the project.
		/// </summary>
		public static void StartSDK(string appId) { started = true; }

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (!started) return AnalyticsResult.NotInitialized;
			List<string> items = new List<string>();
			if (eventData != null) foreach (KeyValuePair<string, object> kv in eventData) items.Add(kv.Key + "=" + kv.Value);
			Runtime.Output.WriteLine("Analytics " + customEventName + " {" + string.Join(", ", items) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
