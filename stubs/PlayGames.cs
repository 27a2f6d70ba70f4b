// Stand-in for the Play Games plug-in, a sign-in service that is not rebuilt: it signs a local player in and prints
// each leaderboard and achievement report; reports fail before sign-in.
using System;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; private set; }
		bool signedIn;

		public static PlayGamesPlatform Activate()
		{
			Instance = new PlayGamesPlatform();
			return Instance;
		}

		public void Authenticate(Action<bool> callback, bool silent)
		{
			signedIn = true;
			Debug.Log("[PlayGames] Signed in a local player" + (silent ? " silently" : ""));
			callback(true);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Report("score " + score + " to " + board, callback);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Report("achievement " + achievementID + " at " + progress + "%", callback);
		}

		void Report(string report, Action<bool> callback)
		{
			Debug.Log("[PlayGames] " + (signedIn ? "Reported " : "Not signed in, failed to report ") + report);
			callback(signedIn);
		}
	}
}
