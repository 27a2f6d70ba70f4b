/*
 * Each job is played from a real start: the test seeds playerConfig or prefs, boots, sends host
 * commands such as click, wait, hold and key, then checks the console log, which menus are
 * visible, the static scores and the saved player config. Tests run one at a time because they
 * share static engine state. Each Start resets the engine and reloads the seeded prefs, so a
 * second Boot in one test plays a fresh launch on the same save folder. Hold and Hit aim at the
 * cave nearest x = 0, so they depend on the level layout checked below.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Cydalor.Core.Ads;
using Cydalor.Core.UI;
using Xunit;

/// <summary>
/// One test a job, played from the host's start.
/// </summary>
public class JobTests : GameTest {

	[Fact]
	public void BootEntersTheGameCountsBootsAndEscapeQuits() {
		Boot();
		Assert.Contains("splashScreenFinished[True] purchasingInitialized[True] analyticsInitialized[True] adsInitialized[True] playerConfigInitialized[True]", Out);
		Assert.Contains("[Flurry] Event StartColdSession", Out);
		Assert.Equal(1, PlayerConfig.Get("AppBootCount", 0));
		Assert.True(Visible<PlayScreenMenu>());

		// The next start reads this seeded count, so the counter goes from 4 to 5 and the log
		// shows StartSession instead of StartColdSession.
		playerConfig["AppBootCount"] = "4";
		Boot();
		Assert.Contains("[Flurry] Event StartSession", Out);
		Assert.Equal(5, PlayerConfig.Get("AppBootCount", 0));

		// A plain Start without the four second boot wait: one second in, Escape is enough to ask
		// the application to quit.
		Start();
		Run("wait 1", "key Escape");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void RemoteConfigFallsBackToTheCacheAndMergesTheServedDefault() {
		// Binding port 0 lets the system pick a free port; the probe is stopped so the
		// HttpListener can take that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		using (HttpListener server = new HttpListener()) {
			server.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server.Start();
			// Serves PlayerSpeed 9 only at /Config.json and an empty 404 everywhere else;
			// exceptions are swallowed so that GetContext failing when the listener closes does
			// not end the task with an error.
			Task.Run(() => {
				while (server.IsListening) {
					try {
						HttpListenerContext context = server.GetContext();
						bool found = context.Request.Url.AbsolutePath == "/Config.json";
						context.Response.StatusCode = found ? 200 : 404;
						context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(found ? "{\"Gameplay\":{\"PlayerSpeed\":9}}" : ""));
						context.Response.Close();
					} catch (Exception) {
					}
				}
			});
			// The cache points the download at this server and sets NumRunsBetweenPromos to 2;
			// boot reads it before any download, so PlayerSpeed, absent from the cache, still
			// reads 7.
			string cache = Path.Combine(dataPath, "CachedConfig1.0.0.json");
			File.WriteAllText(cache, "{\"Config\":{\"WebUrlTemplateAndroid\":\"http://127.0.0.1:" + port + "/{configFilename}\"},\"Gameplay\":{\"NumRunsBetweenPromos\":2}}");
			Boot();
			Assert.Equal(2, AppConfig.Get<int>("Gameplay.NumRunsBetweenPromos", 0));
			Assert.Equal(7f, AppConfig.Get<float>("Gameplay.PlayerSpeed", 0));

			// Stepping the coroutine to its end runs the download in place. The build specific
			// file cannot be loaded, and Config.json is merged: PlayerSpeed becomes 9, the cached
			// key survives, and the cache file now holds only the served text.
			IEnumerator download = AppConfig.DownloadConfig();
			while (download.MoveNext()) {
			}
			Assert.Contains("Could not load build specific config file", Out);
			Assert.Equal(9f, AppConfig.Get<float>("Gameplay.PlayerSpeed", 0));
			Assert.Equal(2, AppConfig.Get<int>("Gameplay.NumRunsBetweenPromos", 0));
			Assert.Equal("{\"Gameplay\":{\"PlayerSpeed\":9}}", File.ReadAllText(cache));
		}
	}

	[Fact]
	public void MainMenuBuildsTheLevelAndShowsTheBootAdFirst() {
		Boot();
		// Six caves 6 apart starting at x = 0.
		float[] caves = UnityEngine.Object.FindObjectsOfType<OilCave>().Select((c) => c.transform.position.x).OrderBy((x) => x).ToArray();
		Assert.Equal(new float[] { 0, 6, 12, 18, 24, 30 }, caves);
		// The startup interstitial must display, then close, before the play screen appears;
		// InRange also fails if either text is missing, since IndexOf then gives -1.
		int displayed = Out.IndexOf("DidDisplayInterstitial: Startup");
		int closed = Out.IndexOf("DidCloseInterstitial: Startup");
		Assert.InRange(displayed, 0, closed);
		Assert.InRange(closed, 0, Out.IndexOf("[UI] PlayScreenMenu shown"));
	}

	[Fact]
	public void FirstPlayRunsTheTutorialUntilItIsQuit() {
		Boot();
		// Quit pressed right after play leaves the tutorial up. After the wait the log shows the
		// quit button active, and nothing has been scored or drunk.
		Run("click PlayScreenMenu.OnPlayPressed", "click TutorialMenu.OnQuitPressed", "wait 8");
		Assert.True(Visible<TutorialMenu>());
		Assert.Contains("[Tutorial] Quit button active", Out);
		Assert.Equal(0, Score.Current);
		Assert.Equal(0, Service<PlayerLevelService>().GetCurrentOilAmount());

		// Now the quit works and leads back to the play screen, from which the tutorial can be
		// opened again.
		Run("click TutorialMenu.OnQuitPressed", "wait 1");
		Assert.True(Visible<PlayScreenMenu>());
		Run("click PlayScreenMenu.OnTutorialPressed", "wait 1");
		Assert.True(Visible<TutorialMenu>());
	}

	[Fact]
	public void ScoredRunCountsHitsAndPerfectHitsUntilAMiss() {
		playerConfig["TutorialViewed"] = "True";
		Boot();
		Run("click PlayScreenMenu.OnPlayPressed", "wait 0.5");
		// A hit on the middle of the band scores 2 with Perfect!, drains the cave, and after the
		// walk the cave stands at x = -6.
		OilCave cave = Hit(0);
		Assert.Equal(2, Score.Current);
		Assert.Contains("[GameUI] Perfect!", Out);
		Assert.Equal(0, cave.GetOilLevel());
		Assert.Equal(-6, cave.transform.position.x, 3);

		// 0.22 above the middle still hits but is not perfect, so it adds 1. The same cave then
		// stands at 24 with oil in it again, and 3 is saved as both best scores.
		Hit(0.22f);
		Assert.Equal(3, Score.Current);
		Assert.Equal(24, cave.transform.position.x, 3);
		Assert.True(cave.GetOilLevel() > 0);
		Assert.Equal(1, Count("[GameUI] Perfect!"));
		Assert.Equal("3", Saved("HighScoreAllTime"));
		Assert.Equal("3", Saved("HighScoreToday"));

		// Two units below the middle misses, leaving the score as it was and ending the game.
		Hit(-2);
		Assert.Equal(3, Score.Current);
		Assert.True(Visible<GameOverMenu>());
	}

	[Fact]
	public void GameOverShowsAnAdAfterTheCooldownAndAPromoEveryFewGames() {
		playerConfig["TutorialViewed"] = "True";
		playerConfig["NumGamesPlayed"] = "2";
		Boot();
		Run("click PlayScreenMenu.OnPlayPressed", "wait 0.5");
		Hit(-2);
		Assert.True(Visible<GameOverMenu>());
		Assert.False(Visible<StorePromoMenu>());
		Assert.Equal(0, Count("[Ads] Showing Interstitial"));

		// The 26 second wait outlasts the ad cooldown, so this game over shows the default
		// interstitial along with the store promo.
		Run("click GameOverMenu.OnRestartPressed", "wait 26");
		Hit(-2);
		Assert.Contains("DidCloseInterstitial: Default", Out);
		Assert.True(Visible<StorePromoMenu>());
		Assert.True(Visible<GameOverMenu>());

		// Only 1.5 seconds later the cooldown still holds, so the count of shown interstitials
		// stays at 1.
		Run("click GameOverMenu.OnRestartPressed", "wait 1.5");
		Hit(-2);
		Assert.Equal(1, Count("[Ads] Showing Interstitial"));
	}

	[Fact]
	public void LevelUpAtGameEndGrantsRewardsAndTheRewardAdOneMoreLevel() {
		playerConfig["TutorialViewed"] = "True";
		playerConfig["NumGamesPlayed"] = "3";
		// At 99.8 oil one perfect hit reaches 100, yet the level stays 0 until the game ends.
		prefs["PlayerOilAmount"] = "99.8";
		Boot();
		PlayerLevelService levels = Service<PlayerLevelService>();
		Run("click PlayScreenMenu.OnPlayPressed", "wait 0.5");
		Hit(0);
		Assert.Equal(100, levels.GetCurrentOilAmount());
		Assert.Equal(0, levels.GetCurrentLevel());

		Hit(-2);
		Assert.True(Visible<RewardMenu>());
		Assert.Equal(1, levels.GetCurrentLevel());
		Assert.Contains("[Reward] Level 1: player ", Out);

		// The reward ad grants one more level with its own reward, leaving oil between 100 and
		// 1000.
		Run("click RewardMenu.OnWatchAdPressed", "wait 1");
		Assert.Contains("[UnityAds] Showing rewardedVideo", Out);
		Assert.Equal(2, levels.GetCurrentLevel());
		Assert.Contains("[Reward] Level 2: ", Out);
		Assert.InRange(levels.GetCurrentOilAmount(), 100, 1000);

		// After the rewards close, the game over screen carries the rate promo instead of the
		// store promo, and rating saves HasRatedGame.
		Run("click RewardMenu.OnClosePressed", "wait 2");
		Assert.True(Visible<GameOverMenu>());
		Assert.True(Visible<RatePromoMenu>());
		Assert.False(Visible<StorePromoMenu>());
		Run("click RatePromoMenu.OnRatePressed");
		Assert.Equal("True", Saved("HasRatedGame"));
	}

	[Fact]
	public void OilAchievementsAreReportedOnceAndBestScoresGoToTheLeaderboard() {
		playerConfig["TutorialViewed"] = "True";
		// Starting from 45 oil consumed, two perfect hits report Oil1 at 100% and Oil8 at 12.5%,
		// each once; both scores, 2 and 4, reach the leaderboard.
		prefs["TotalOilConsumedAllTime"] = "45";
		Boot();
		Run("click PlayScreenMenu.OnPlayPressed", "wait 0.5");
		Hit(0);
		Hit(0);
		Assert.Equal(1, Count("Reported achievement Oil1 at 100%"));
		Assert.Equal(1, Count("Reported achievement Oil8 at 12.5%"));
		Assert.Contains("Reported score 2 to BestEverLeaderboard", Out);
		Assert.Contains("Reported score 4 to BestEverLeaderboard", Out);
	}

	[Fact]
	public void TodaysBestResetsOnANewDay() {
		// A last update of now keeps today's best at 5; 23:00 on the day before counts as a new
		// day and clears it to 0.
		playerConfig["HighScoreToday"] = "5";
		playerConfig["TodaysBestScoreLastUpdate"] = DateTime.Now.Ticks.ToString();
		Boot();
		Assert.Equal(5, Score.BestToday);

		playerConfig["HighScoreToday"] = "5";
		playerConfig["TodaysBestScoreLastUpdate"] = DateTime.Today.AddHours(-1).Ticks.ToString();
		Boot();
		Assert.Equal(0, Score.BestToday);
	}

	[Fact]
	public void PurchasesFailUnpaidAndUnlockThePlayerOnceBought() {
		playerConfig["TutorialViewed"] = "True";
		playerConfig["NumGamesPlayed"] = "3";
		Boot();
		Run("click PlayScreenMenu.OnPlayPressed", "wait 0.5");
		Hit(-2);
		// The promoted character id is read from the log line that begins with the promo tag and
		// ends at the colon.
		string id = Out.Split("[StorePromo] ")[1].Split(':')[0];
		// An unpaid SKU fails with the store's message and unlocks nothing.
		Run("click StorePromoMenu.OnBuyPressed", "wait 0.1");
		Assert.Contains("[Store] Purchase of " + id + " failed: Sorry, we could not complete your\npurchase at this time.", Out);
		Assert.False(PlayerConfig.IsSet("Unlocked." + id));

		// Once the prefixed SKU is paid, buying unlocks the character and makes it the active
		// player.
		GoogleIAB.paidSkus.Add("com.brinonor.oilhunt." + id);
		Run("click StorePromoMenu.OnBuyPressed", "wait 0.1");
		Assert.Equal("True", Saved("Unlocked." + id));
		Assert.Equal(id, Saved("ActivePlayer"));

		GoogleIAB.paidSkus.Add("com.brinonor.oilhunt.removeads");
		PurchaseManager.Main.Purchase("RemoveAds");
		Run("wait 0.1");
		Assert.Equal("False", Saved("AdsEnabled"));
	}

	[Fact]
	public void OwnedPurchasesAreRestoredAtStart() {
		// A SKU paid before the game starts is restored during boot and unlocks ufo.
		GoogleIAB.paidSkus.Add("com.brinonor.oilhunt.ufo");
		Boot();
		Assert.Equal("True", Saved("Unlocked.ufo"));
	}

	[Fact]
	public void AdsShowTheRewardVideoAtOnceAndCloseInterstitialsOnTheNextFrame() {
		Boot();
		// A reward ad calls back at once with rewarded true.
		bool? rewarded = null;
		AdManager.Main.ShowAd("Reward", null, (r, p) => rewarded = r, () => {});
		Assert.True(rewarded);

		rewarded = null;
		// An interstitial calls back only on the next frame, and with false.
		AdManager.Main.ShowAd("Interstitial", null, (r, p) => rewarded = r, () => {});
		Assert.Null(rewarded);
		Run("wait 0.1");
		Assert.False(rewarded);

		// The interstitial is used up; a preloaded boot ad still shows, and a click on it closes it.
		AdManager.Main.PreloadAd("Boot");
		rewarded = null;
		AdManager.Main.ShowAd("Boot", null, (r, p) => rewarded = r, () => {});
		// Raising the click finish event for Startup closes the boot ad, and its callback gets
		// false.
		Prime31.ChartboostAndroidManager.didFinishInterstitialEvent("Startup", "click");
		Assert.False(rewarded);
	}

	[Fact]
	public void AnalyticsLogsTheSessionAndEachGameOver() {
		playerConfig["TutorialViewed"] = "True";
		Boot();
		Run("click PlayScreenMenu.OnPlayPressed", "wait 0.5");
		Hit(-2);
		Assert.Contains("[Flurry] Session started", Out);
		// A first run missed at once logs zeros for every score and one unlocked character.
		Assert.Contains("[Flurry] Event GameOver {Score=0, BestEverScore=0, BestTodayScore=0, CharactersUnlocked=1}", Out);
	}

	[Fact]
	public void OilCaveSignCountsTheOilDownAsItIsDrunk() {
		playerConfig["TutorialViewed"] = "True";
		Boot();
		Run("click PlayScreenMenu.OnPlayPressed", "wait 0.5");
		// Only holds, without the wait, so the drinking can be watched. The sign starts at the
		// full amount, follows the rounded oil level while the oil is drunk, and reads 0 at the
		// end.
		OilCave cave = Hold(0);
		tk2dTextMesh sign = cave.transform.parent.GetComponentInChildren<tk2dTextMesh>();
		int full = int.Parse(sign.text);
		Run("wait 0.5");
		Assert.Equal(Mathf.RoundToInt(cave.GetOilLevel()).ToString(), sign.text);
		Assert.InRange(int.Parse(sign.text), 1, full - 1);
		Run("wait 3");
		Assert.Equal("0", sign.text);
	}
}
