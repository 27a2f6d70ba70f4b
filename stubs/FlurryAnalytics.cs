// Stand-in for the Prime31 Flurry plug-in, an analytics service that is not rebuilt: it prints the session and each event.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class FlurryAnalytics
	{
		public static void startSession(string apiKey, bool enableCrashReporting)
		{
			Debug.Log("[Flurry] Session started");
		}

		public static void logEvent(string eventName, bool isTimed)
		{
			Debug.Log("[Flurry] Event " + eventName);
		}

		public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
		{
			var pairs = new List<string>();
			foreach (var pair in parameters) pairs.Add(pair.Key + "=" + pair.Value);
			Debug.Log("[Flurry] Event " + eventName + " {" + string.Join(", ", pairs) + "}");
		}
	}
}
