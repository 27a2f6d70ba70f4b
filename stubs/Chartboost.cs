// Stand-in for the Prime31 Chartboost plug-in, an ad service that is not rebuilt: interstitials are cached and
// shown per location, and a shown one is closed on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class ChartboostAndroid
	{
		static HashSet<string> cached = new HashSet<string>();

		public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
		{
			cached.Clear();
			if (ChartboostAndroidManager.instance == null)
			{
				var go = new GameObject("ChartboostAndroidManager");
				UnityEngine.Object.DontDestroyOnLoad(go);
				ChartboostAndroidManager.instance = go.AddComponent<ChartboostAndroidManager>();
			}
		}

		public static bool hasCachedInterstitial(string location)
		{
			return cached.Contains(location);
		}

		public static void cacheInterstitial(string location)
		{
			cached.Add(location);
			if (ChartboostAndroidManager.didCacheInterstitialEvent != null) ChartboostAndroidManager.didCacheInterstitialEvent(location);
		}

		public static void showInterstitial(string location)
		{
			if (cached.Remove(location))
			{
				Debug.Log("[Chartboost] Showing interstitial: " + location);
				// No ad appears here. The time is only recorded so that Update reports it closed.
				ChartboostAndroidManager.instance.showing[location] = Time.time;
			}
		}
	}

	public class ChartboostAndroidManager : MonoBehaviour
	{
		public static Action<string> didCacheInterstitialEvent;
		public static Action<string, string> didFailToCacheInterstitialEvent;
		public static Action<string, string> didFinishInterstitialEvent;
		internal static ChartboostAndroidManager instance;
		internal Dictionary<string, float> showing = new Dictionary<string, float>();

		void Update()
		{
			foreach (var shown in new List<KeyValuePair<string, float>>(showing))
			{
				if (shown.Value >= Time.time) continue;
				showing.Remove(shown.Key);
				if (didFinishInterstitialEvent != null) didFinishInterstitialEvent(shown.Key, "close");
			}
		}

		internal static void Reset()
		{
			didCacheInterstitialEvent = null;
			didFailToCacheInterstitialEvent = null;
			didFinishInterstitialEvent = null;
		}
	}
}
