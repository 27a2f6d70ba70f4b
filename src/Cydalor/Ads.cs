/*
 * Runs several ad networks behind one manager. Registration wires each provider's delegates to the
 * manager, which hands out a numbered token for every preload or show request and routes the
 * provider's answer back by that token. Init starts all providers and counts their reports. Only
 * providers that reported success and say they are available take part in preloading and showing.
 * Preloading asks all of them and answers once, while showing picks a single provider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cydalor.Core.Ads {

	/// <summary>
	/// An ad network. The manager sets the delegates; each request is answered with its token.
	/// </summary>
	public abstract class AdProvider {

		public Action<AdProvider> initCompleteDelegate;
		public Action<AdProvider> initFailedDelegate;
		public Action<string> adPreloadSucceededDelegate;
		public Action<string> adPreloadFailedDelegate;
		public Action<string> adUnavailableDelegate;
		public Action<string> adDisplayedDelegate;
		public Action<string, bool, Dictionary<string, object>> adClosedDelegate;

		public abstract void Init();
		public abstract bool IsAvailable();
		public abstract bool IsPreloaded(string adType);
		public abstract void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams);
		public abstract void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams);
	}

	public class AdManager : SingletonBehaviour<AdManager> {

		private class Request {
			/// <summary>
			/// No-op defaults let a request receive any kind of answer, even one it was not built
			/// for.
			/// </summary>
			public Action<bool> preloaded = delegate {};
			public Action<bool, Dictionary<string, object>> closed = delegate {};
			public Action failed = delegate {};
		}

		private List<AdProvider> providers = new List<AdProvider>();
		private Dictionary<AdProvider, string> providerNames = new Dictionary<AdProvider, string>();
		private HashSet<AdProvider> initialized = new HashSet<AdProvider>();
		private Dictionary<string, Request> requests = new Dictionary<string, Request>();
		private int lastToken;

		public void RegisterAdProvider(AdProvider provider, string providerName) {
			providers.Add(provider);
			providerNames[provider] = providerName;
			// Each answer takes its request out by token, so a token is answered at most once. A
			// token that is unknown or already answered gets a fresh request whose callbacks do
			// nothing.
			provider.adPreloadSucceededDelegate = (token) => Answer(token).preloaded(true);
			provider.adPreloadFailedDelegate = (token) => Answer(token).preloaded(false);
			provider.adUnavailableDelegate = (token) => Answer(token).failed();
			provider.adDisplayedDelegate = (token) => Debug.Log("[Ads] " + providerName + " displayed an ad");
			provider.adClosedDelegate = (token, rewarded, rewardParams) => Answer(token).closed(rewarded, rewardParams);
		}

		/// <summary>
		/// Done once every provider has reported and at least one succeeded.
		/// </summary>
		public void Init(Action onDone, Action onFailed) {
			Action<bool> reported = InitReports.Count(providers.Count, onDone, onFailed);
			Action<AdProvider, bool> report = (provider, success) => {
				Debug.Log("[Ads] " + providerNames[provider] + (success ? " initialized" : " failed to initialize"));
				if (success) {
					initialized.Add(provider);
				}
				reported(success);
			};
			// Each provider's delegates are set before its Init, so a report made during Init is
			// still counted.
			foreach (AdProvider provider in providers.ToArray()) {
				provider.initCompleteDelegate = (p) => report(p, true);
				provider.initFailedDelegate = (p) => report(p, false);
				provider.Init();
			}
		}

		/// <summary>
		/// Asks every ready provider; the first success answers, failure only once all have failed.
		/// </summary>
		public void PreloadAd(string adType, Action onPreloaded = null, Action onFailed = null) {
			Debug.Log("[Ads] Preloading " + adType);
			List<AdProvider> ready = providers.FindAll((p) => initialized.Contains(p) && p.IsAvailable());
			// pending counts the providers still to answer, and answered keeps the outcome to a
			// single callback.
			int pending = ready.Count;
			bool answered = false;
			Action<bool> answer = (success) => {
				// With three providers, a failure takes pending from 3 to 2 and returns, and a
				// second failure takes it to 1. A success then calls onPreloaded, while a third
				// failure reaches 0 and calls onFailed. Any later answer is ignored.
				if (answered || (!success && --pending > 0)) {
					return;
				}
				answered = true;
				Debug.Log("[Ads] " + adType + (success ? " preloaded" : " failed to preload"));
				Action callback = success ? onPreloaded : onFailed;
				if (callback != null) callback();
			};
			// With no ready provider, failure is answered at once, because pending drops to -1,
			// which is not above 0.
			if (pending == 0) {
				answer(false);
			}
			foreach (AdProvider provider in ready) {
				// Each provider gets its own token but shares the one answer callback.
				provider.HandleAdPreloadRequest(NewRequest(new Request { preloaded = answer }), adType, null);
			}
		}

		/// <summary>
		/// Shown by the first provider, in registration order, that is ready and preloaded for the type.
		/// </summary>
		public void ShowAd(string adType, Dictionary<string, object> adParams, Action<bool, Dictionary<string, object>> onClosed, Action onFailed) {
			foreach (AdProvider provider in providers) {
				if (initialized.Contains(provider) && provider.IsAvailable() && provider.IsPreloaded(adType)) {
					Debug.Log("[Ads] Showing " + adType + " from " + providerNames[provider]);
					Request request = new Request();
					request.failed = () => {
						Debug.Log("[Ads] " + adType + " unavailable");
						onFailed();
					};
					request.closed = (rewarded, rewardParams) => {
						Debug.Log("[Ads] " + adType + " closed");
						onClosed(rewarded, rewardParams);
					};
					provider.HandleAdRequest(NewRequest(request), adType, adParams);
					return;
				}
			}
			Debug.Log("[Ads] No " + adType + " ad available");
			onFailed();
		}

		private string NewRequest(Request request) {
			// Tokens are "1", "2", "3" and so on, unique for the manager's lifetime.
			string token = (++lastToken).ToString();
			requests[token] = request;
			return token;
		}

		private Request Answer(string token) {
			Request request;
			if (!requests.TryGetValue(token, out request)) {
				return new Request();
			}
			requests.Remove(token);
			return request;
		}
	}
}
