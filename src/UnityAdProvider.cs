/*
 * Adapts Unity Ads to the AdProvider contract and serves only the "Reward" ad type from one
 * placement. Init succeeds or fails depending on whether a game ID is configured. Preload requests
 * are answered at once from the placement's readiness. Ad requests show the video and report
 * whether it was watched to the end.
 */
using System.Collections.Generic;
using UnityEngine.Advertisements;
using Cydalor.Core.Ads;

/// <summary>
/// Reward videos through Unity Ads; other ad types are never preloaded.
/// </summary>
public class UnityAdProvider : AdProvider {

	private const string placementId = "rewardedVideo";

	public override void Init() {
		string gameId = AppConfig.Get<string>("Ads.Providers.UnityAds.AndroidGameID", null);
		if (gameId != null) {
			Advertisement.Initialize(gameId);
			// Completion is reported right after Initialize returns.
			initCompleteDelegate(this);
		} else {
			initFailedDelegate(this);
		}
	}

	public override bool IsAvailable() {
		return Advertisement.isInitialized;
	}

	public override bool IsPreloaded(string adType) {
		return adType == "Reward" && Advertisement.IsReady(placementId);
	}

	public override void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams) {
		if (IsPreloaded(adType)) {
			adPreloadSucceededDelegate(preloadRequestToken);
		} else {
			adPreloadFailedDelegate(preloadRequestToken);
		}
	}

	public override void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams) {
		if (!IsPreloaded(adType)) {
			adUnavailableDelegate(requestToken);
			return;
		}
		// adDisplayed is sent before Show. adClosed carries true only for ShowResult.Finished, so
		// a skipped or failed video reports false.
		adDisplayedDelegate(requestToken);
		Advertisement.Show(placementId, new ShowOptions {
			resultCallback = (result) => adClosedDelegate(requestToken, result == ShowResult.Finished, adRequestParams)
		});
	}
}
