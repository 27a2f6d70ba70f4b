/*
 * Sends analytics calls to several providers. Providers are registered first. InitProviders then
 * sets each provider's callbacks, starts it and counts its report, and only providers that succeed
 * join the initialized list. LogEvent reaches only that list, so a provider gets no events sent
 * before it reports success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AnalyticsProvider {

	public Action<AnalyticsProvider> initSucceededCallback;
	public Action<AnalyticsProvider> initFailedCallback;

	public abstract void Init();
	public abstract void LogEvent(string eventName, Dictionary<string, string> parameters);
	public abstract void StartTimedEvent(string eventName, Dictionary<string, string> parameters);
	public abstract void EndTimedEvent(string eventName, Dictionary<string, string> parameters);
	public abstract void LogError(string errorText, Exception e = null);
}

namespace Cydalor.Core.Analytics {

	public class Analytics : SingletonBehaviour<Analytics> {

		private List<AnalyticsProvider> providers = new List<AnalyticsProvider>();
		private List<AnalyticsProvider> initialized = new List<AnalyticsProvider>();

		public void RegisterProvider(AnalyticsProvider provider) {
			providers.Add(provider);
		}

		/// <summary>
		/// Done once every provider has reported and at least one succeeded.
		/// </summary>
		public void InitProviders(Action onDone, Action onFailed) {
			Action<bool> reported = InitReports.Count(providers.Count, onDone, onFailed);
			Action<AnalyticsProvider, bool> report = (provider, success) => {
				Debug.Log("[Analytics] " + provider.GetType().Name + (success ? " initialized" : " failed to initialize"));
				if (success) {
					initialized.Add(provider);
				}
				reported(success);
			};
			foreach (AnalyticsProvider provider in providers.ToArray()) {
				// Callbacks are set before Init, so a provider that reports during Init is still
				// counted.
				provider.initSucceededCallback = (p) => report(p, true);
				provider.initFailedCallback = (p) => report(p, false);
				provider.Init();
			}
		}

		public void LogEvent(string eventName, Dictionary<string, string> parameters = null) {
			foreach (AnalyticsProvider provider in initialized) {
				provider.LogEvent(eventName, parameters);
			}
		}

		public static Dictionary<string, string> MakeParams(string[] keysAndValues) {
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			// Reads key and value pairs: {"level", "3", "mode"} gives level = 3 and drops the
			// unpaired "mode". A repeated key keeps its last value.
			for (int i = 0; i + 1 < keysAndValues.Length; i += 2) {
				parameters[keysAndValues[i]] = keysAndValues[i + 1];
			}
			return parameters;
		}
	}
}
