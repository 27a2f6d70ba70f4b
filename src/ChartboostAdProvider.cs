/*
 * Adapts Chartboost Android interstitials from the Prime31 plugin to the AdProvider contract. Init
 * reads the app ID and signature from AppConfig, hooks the plugin's cache and finish events, and
 * reports the outcome through the base delegates. The "Boot" ad type maps to the "Startup"
 * location, and every other type maps to "Default". Preload and show requests each park their
 * token in a single field until the matching plugin event resolves it, so only one of each is
 * tracked at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;
using Cydalor.Core.Ads;

public class ChartboostAdProvider :  AdProvider
{
	private string currentRequestToken;
	private string currentPreloadRequestToken;

	public ChartboostAdProvider() : base()
	{
	}

	public override void Init()
	{
		// Both values must be present; if either is missing, init fails and no event handlers are
		// attached.
		string androidId = AppConfig.Get<string>("Ads.Providers.Chartboost.AndroidAppID", null);
		string androidSignature = AppConfig.Get<string>("Ads.Providers.Chartboost.AndroidAppSignature", null);

		if (androidId != null && androidSignature != null)
		{
			ChartboostAndroid.init (androidId, androidSignature, true);

			ChartboostAndroidManager.didCacheInterstitialEvent += DidCacheInterstitialEvent;
			ChartboostAndroidManager.didFailToCacheInterstitialEvent += DidFailToCacheInterstitialEvent;
			ChartboostAndroidManager.didFinishInterstitialEvent += DidFinishInterstitialEvent;

			initCompleteDelegate(this);
		}
		else
		{
			initFailedDelegate(this);
		}

	}

	public override bool IsAvailable()
	{
		// Readiness is checked per request against the plugin cache instead.
		return true;
	}

	public override bool IsPreloaded(string adType)
	{
		return ChartboostAndroid.hasCachedInterstitial(adType.Equals("Boot") ? "Startup" : "Default");
	}

	public override void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams)
	{
		string interstitialType = "Default";

		if (adType.Equals("Boot"))
		{
			interstitialType = "Startup";
		}

		if (ChartboostAndroid.hasCachedInterstitial(interstitialType))
		{
			adPreloadSucceededDelegate(preloadRequestToken);
		}
		else
		{
			// The token waits for a cache success or failure event; a newer preload overwrites it,
			// and the earlier token then gets no reply.
			currentPreloadRequestToken = preloadRequestToken;
			ChartboostAndroid.cacheInterstitial(interstitialType);
		}
	}

	public override void HandleAdRequest(string requestToken, string adType,  Dictionary<string, object> adRequestParams)
	{
		string interstitialType = "Default";

		if (adType.Equals("Boot"))
		{
			interstitialType = "Startup";
		}

		if (ChartboostAndroid.hasCachedInterstitial(interstitialType))
		{
			currentRequestToken = requestToken;
			ChartboostAndroid.showInterstitial(interstitialType);
			// Displayed is reported right after the show call rather than from a plugin event; the
			// token stays set until a finish event clears it.
			DidDisplayInterstitial(interstitialType);
		}
		else
		{
			adUnavailableDelegate(requestToken);
		}
	}
		
	void DidCacheInterstitialEvent( string location )
	{
		Logger.Log("DidCacheInterstitial: " + location);
		
		// The location is not compared, so a cache event for "Default" also resolves a pending
		// "Startup" preload.
		if (currentPreloadRequestToken != null) {
			adPreloadSucceededDelegate (currentPreloadRequestToken);
			currentPreloadRequestToken = null;
		}
	}

	void DidFailToCacheInterstitialEvent( string location, string error )
	{
		Logger.Log(string.Format("DidFailToLoadInterstitial: {0} at location {1}", error, location));
		
		if (currentPreloadRequestToken != null) {
			adPreloadFailedDelegate (currentPreloadRequestToken);
			currentPreloadRequestToken = null;
		}
	}
	
	
	void DidFinishInterstitialEvent( string location, string reason )
	{
		// "dismiss", "close" and "click" report the ad as closed; any other reason leaves the request
		// token pending.
		if (reason == "dismiss") {
			DidDismissInterstitial (location);
		} else if (reason == "close") {
			DidCloseInterstitial (location);
		} else if (reason == "click") {
			DidDismissInterstitial (location);
		}
	}
	
	void DidDismissInterstitial( string location )
	{
		Logger.Log("DidDismissInterstitial: " + location);
		
		if (currentRequestToken != null) {
			adClosedDelegate(currentRequestToken, false, null);
			currentRequestToken = null;
		}
	}
	
	void DidCloseInterstitial( string location )
	{
		Logger.Log("DidCloseInterstitial: " + location);
		
		if (currentRequestToken != null) {
			adClosedDelegate(currentRequestToken, false, null);
			currentRequestToken = null;
		}
	}

	void DidDisplayInterstitial( string location )
	{
		Logger.Log("DidDisplayInterstitial: " + location);

		// The token is not cleared here because the close or dismiss handler still needs it.
		if (currentRequestToken != null) {
			adDisplayedDelegate(currentRequestToken);
		}
	}
}
