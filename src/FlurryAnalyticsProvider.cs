/*
 * Sends analytics events to Flurry through the Prime31 plugin, starting its session with an API
 * key read from AppConfig. Plain and timed events both go through _LogEvent and differ only in the
 * timed flag passed on.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FlurryAnalyticsProvider : AnalyticsProvider
{
	public FlurryAnalyticsProvider() : base()
	{

	}
	
	public override void Init()
	{
		string apiKey = AppConfig.Get<string>("Analytics.Providers.Flurry.ApiKey");
		// A missing key, or AppConfig read before Initialize, gives null here, so failure is
		// reported instead of starting a session.
		if (apiKey != null)
		{
			Prime31.FlurryAnalytics.startSession(apiKey, false);
			this.initSucceededCallback(this);
		}
		else
		{
			this.initFailedCallback(this);
		}
	}

	public override void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		this._LogEvent(eventName, parameters, false);
	}

	public override void StartTimedEvent(string eventName, Dictionary<string, string> parameters)
	{
		this._LogEvent(eventName, parameters, true);
	}

	public override void EndTimedEvent(string eventName, Dictionary<string, string> parameters)
	{
		this._EndTimedEvent(eventName, parameters);
	}

	public override void LogError(string errorText, Exception e = null)
	{

	}

	private void _LogEvent(string eventName, Dictionary<string, string> parameters, bool timed)
	{
		// Null parameters use the logEvent overload that takes no dictionary.
		if (parameters != null)
		{
			Prime31.FlurryAnalytics.logEvent(eventName, parameters, timed);
		}
		else
		{
			Prime31.FlurryAnalytics.logEvent(eventName, timed);
		}
	}

	private void _EndTimedEvent(string eventName, Dictionary<string, string> parameters)
	{

	}

}
