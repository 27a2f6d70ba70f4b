/*
 * Wraps Play Games for sign-in, leaderboard scores and achievements. Init activates the platform
 * that every other call reaches through PlayGamesPlatform.Instance. SignIn stores the outcome,
 * which IsAvailable then reports, and the score and achievement reports ignore their result
 * callbacks.
 */
using System;
using GooglePlayGames;

/// <summary>
/// Sign-in, leaderboards and achievements through Play Games.
/// </summary>
public class SocialGameServices : SingletonBehaviour<SocialGameServices> {

	private bool signedIn;

	public void Init() {
		PlayGamesPlatform.Activate();
	}

	public void SignIn(Action<bool> onSignedIn, bool silent) {
		PlayGamesPlatform.Instance.Authenticate((success) => {
			signedIn = success;
			onSignedIn(success);
		}, silent);
	}

	public bool IsAvailable() {
		return signedIn;
	}

	public void ReportScore(string leaderboardId, int score) {
		PlayGamesPlatform.Instance.ReportScore(score, leaderboardId, (success) => {});
	}

	public void LogAchievement(string achievementId) {
		PlayGamesPlatform.Instance.ReportProgress(achievementId, 100.0, (success) => {});
	}

	/// <summary>
	/// Progress from 0 to 1.
	/// </summary>
	public void LogAchievementProgress(string achievementId, float progress) {
		// A progress of 0.4 is sent as 40.0, on the same percent scale that LogAchievement fills
		// with 100.
		PlayGamesPlatform.Instance.ReportProgress(achievementId, progress * 100.0, (success) => {});
	}
}
