/*
 * Runs each round of the game: it rebuilds the level behind a loading menu, then drives a
 * coroutine loop in which the player grows a straw, plants it, scores when it lands in oil and
 * moves on to the next checkpoint. Subscriptions made in OnEnable route play-button, restart,
 * score and level-up events into that flow. OnPlayerMoved pans every LevelPanner by the distance
 * the player covers. A missed straw ends the loop, and the game-over path offers a reward menu
 * after a level-up or else an interstitial ad gated by CanShowAd, then shows promo and game-over
 * menus. Tutorial rounds skip scoring, ads and analytics and restart themselves in tutorial mode.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using Cydalor.Core.Ads;
using Cydalor.Core.UI;
using DarkTonic.MasterAudio;

public class GameplayService : Cydalor.Core.Service<GameplayService> {

    /// <summary>
    /// Set to true when the boot ad path finishes, whether the ad was shown, failed or ads are
    /// disabled; nothing in this class sets it back to false.
    /// </summary>
    public static bool bootAdDisplayed = false;

    /// <summary>
    /// Running total of the distances reported through OnPlayerMoved.
    /// </summary>
    private float distanceTravelled;

    /// <summary>
    /// Replaced on every restart by SetNewTheme with a random value that differs from the current
    /// one.
    /// </summary>
    public Theme theme;
    public Player player;

    public bool IsTutorial;
    /// <summary>
    /// Re-read from PlayerConfig each time the play button is pressed.
    /// </summary>
    private bool TutorialViewed;

    private CheckpointService checkpointService;
    private Cydalor.Core.Event.EventHandle<PlayButtonPressedEvent> playButtonPressedHandle;
    private Cydalor.Core.Event.EventHandle<RestartGameEvent> restartGameEventHandle;
    private Cydalor.Core.Event.EventHandle<ScoreChangedEvent> scoreChangedHandle;
    private Cydalor.Core.Event.EventHandle<LeveledUpEvent> levelUpEventHandle;
    /// <summary>
    /// Set by LeveledUpEvent and cleared at game over, so the reward menu appears once per
    /// level-up.
    /// </summary>
    bool didLevelUp;
    /// <summary>
    /// Becomes true on the first accepted tap in ExpandStraw, which switches GameUIMenu to its
    /// active state; GameOver sets it back to false.
    /// </summary>
    bool gameActive;
    /// <summary>
    /// Read by CanShowAd; starts at the time of Start, so the first-ad delay counts from scene
    /// start.
    /// </summary>
    float lastAdDisplayTime;
    bool displayedFirstAd;
    protected override void Awake() {
        base.Awake();
        // Runs in Awake so BestToday is cleared for a new day before any round compares scores
        // against it.
        UpdateTodaysBestScore();
    }

    protected override void Start() {
        base.Start();
		lastAdDisplayTime = Time.time;
        checkpointService = GetContext().GetService<CheckpointService>();
        // First round is not a tutorial and shows the main menu, so it takes the boot ad and
        // PlayScreenMenu path.
        RestartGame(false, true);
    }

    protected override void OnEnable() {
        base.OnEnable();
        // The handles are kept so OnDisable can unsubscribe exactly these subscriptions.
        playButtonPressedHandle = GetContext().GetEventDispatcher().Subscribe<PlayButtonPressedEvent>(OnPlayButtonPressed);
        restartGameEventHandle = GetContext().GetEventDispatcher().Subscribe<RestartGameEvent>(OnRestartGame);
        scoreChangedHandle = GetContext().GetEventDispatcher().Subscribe<ScoreChangedEvent>(OnScoreChanged);
        levelUpEventHandle = GetContext().GetEventDispatcher().Subscribe<LeveledUpEvent>(OnLevelUp);
        // The delegate is static, so the matching removal in OnDisable keeps a disabled service
        // from still panning the level.
        Player.onPlayerMovedDelegate += OnPlayerMoved;
    }

    protected override void OnDisable() {
        base.OnDisable();
        GetContext().GetEventDispatcher().Unsubscribe(playButtonPressedHandle);
        GetContext().GetEventDispatcher().Unsubscribe(restartGameEventHandle);
        GetContext().GetEventDispatcher().Unsubscribe(scoreChangedHandle);
        GetContext().GetEventDispatcher().Unsubscribe(levelUpEventHandle);
        Player.onPlayerMovedDelegate -= OnPlayerMoved;
    }

    public void EnterTutorial() {
        RestartGame(true, false);
    }
        
    void OnLevelUp(LeveledUpEvent evt) {
        didLevelUp = true;
    }

    void OnPlayButtonPressed(PlayButtonPressedEvent evt) {
        // On the first press the flag is stored and the round restarts in tutorial mode; later
        // presses start play at once on the level already built by RestartGame.
        TutorialViewed = PlayerConfig.Get<bool>("TutorialViewed", false);
        if (TutorialViewed) {
            StartCoroutine(MoveSequence(0));
        } else {
            PlayerConfig.Set<bool>("TutorialViewed", true);
            RestartGame(true, false);
        }
    }

    void OnRestartGame(RestartGameEvent evt) {
        RestartGame(evt.tutorialMode, evt.showMainMenu);
    }

    /// <summary>
    /// Stopping all coroutines first keeps a running MoveSequence or ExpandStraw from acting on the
    /// player that is about to be destroyed. The rebuild runs in the callback passed to
    /// ShowMenu&lt;LoadingMenu&gt;, which hides the loading menu at its end.
    /// </summary>
    void RestartGame(bool tutorialMode, bool showMainMenu) {
        IsTutorial = tutorialMode;
        StopAllCoroutines();
        UIManager.Main.ShowMenu<LoadingMenu>(() => {
            if (player != null && player.gameObject != null) {
                Destroy(player.gameObject);
            }

            SpawnPlayer();

            OilCave.NumCavesSpawned = 0;
            SetNewTheme();

            foreach (var p in LevelPanner.AllPanners) {
                p.IsTutorialMode = tutorialMode;
                p.Reset();
            }

            // Checkpoints are reset before MoveToStartingPosition asks for the next checkpoint
            // position.
            checkpointService.Reset();

            player.CreateStraw();
            MoveToStartingPosition();

            // With the main menu, play waits for a PlayButtonPressedEvent after the boot ad;
            // otherwise the next round starts on its own after a one-second delay.
            if (!IsTutorial && showMainMenu) {
                if (PlayerConfig.Get("AdsEnabled", true)) {
                    AdManager.Main.ShowAd("Boot", null, (adRewarded, rewardParams) => {
                        bootAdDisplayed = true;
                        UIManager.Main.ShowMenu<PlayScreenMenu>();
                    }, () => {
                        bootAdDisplayed = true;
                        UIManager.Main.ShowMenu<PlayScreenMenu>();
                    });
                } else {
                    bootAdDisplayed = true;
                    UIManager.Main.ShowMenu<PlayScreenMenu>();
                }
            } else {
                StartCoroutine(MoveSequence(1));
            }
            AdManager.Main.PreloadAd("Interstitial");
            UIManager.Main.HideMenu<LoadingMenu>();
        });
    }

    /// <summary>
    /// Moves the player by the x distance to the next checkpoint with a duration of 0; for example,
    /// a checkpoint at x = 12 and a player at x = 2 gives a move of 10.
    /// </summary>
    void MoveToStartingPosition() {
        Vector3 nextCheckpointPos = checkpointService.GetNextCheckpointPosition();
        float moveDistance = nextCheckpointPos.x - player.transform.position.x;
        StartCoroutine(player.MoveAbsoluteDistance(moveDistance, 0));
    }

    /// <summary>
    /// Each pass of the loop handles one cave: grow the straw, plant it, score, drink, then travel
    /// to the next checkpoint. The loop only ends when a straw misses oil.
    /// </summary>
    IEnumerator MoveSequence(float delay) {
        GetContext().GetEventDispatcher().DispatchEvent(new GameStartedEvent());
        if (!IsTutorial) {
            UIManager.Main.ShowMenu<GameUIMenu>();
            UIManager.Main.GetMenu<GameUIMenu>().EnterGameInactiveState();
        } else {
            UIManager.Main.ShowMenu<TutorialMenu>();
        }
       
        // The score is reset here, after the round's opening menu is shown and before any delay.
        Score.Current = 0;
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }

        // Delay a frame in case our straw gameobject is still around from previous game we are playing
        yield return null;

        var numCavesVisited = 1;
        while (true) {
            player.CreateStraw();
            if (IsTutorial) {
                UIManager.Main.GetMenu<TutorialMenu>().OnStartExpandingStraw();
                yield return StartCoroutine(ExpandStrawTutorialMode());
                UIManager.Main.GetMenu<TutorialMenu>().OnStoppedExpandingStraw();
            } else {
                yield return StartCoroutine(ExpandStraw());
            }
            yield return StartCoroutine(InsertStrawIntoGround());

            var straw = player.GetStraw();
            var perfect = false;
            // Perfect hits are only judged outside the tutorial, so tutorial rounds never get the
            // bonus.
            if (IsTutorial == false) {
                perfect = straw.IsPerfect();
                if (perfect) UIManager.Main.GetMenu<GameUIMenu>().OnPerfectHit(straw);
            }

            // A missed straw is detached and handed to the main panner so it stays in the level
            // and pans with it, then the loop ends.
            if (!straw.IsInOil()) {
                player.DetachStraw();
                LevelPanner.MainPanner.AddChild(straw.transform);

                break;
            } else if (!IsTutorial) {
                if (IsTutorial == false) {
                    if (perfect)
                        Score.Current += 2;
                    else
                        Score.Current++;
                }

                if (Score.Current > Score.BestEver) {
                    Score.BestEver = Score.Current;
                }

                if (Score.Current > Score.BestToday) {
                    Score.BestToday = Score.Current;
                }

                PlayerConfig.Save();
            }

            yield return StartCoroutine(player.DrinkOil());
            
            player.DetachStraw();
            LevelPanner.MainPanner.AddChild(straw.transform);

            // Travel time is distance over speed: 10 units at a speed of 5 takes 2 seconds.
            Vector3 nextCheckpointPos = checkpointService.GetNextCheckpointPosition();
            float moveDistance = nextCheckpointPos.x - player.transform.position.x;
            numCavesVisited++;

            if (IsTutorial) {
                UIManager.Main.GetMenu<TutorialMenu>().ActivateQuitButton();
            }

            float moveTime = moveDistance / player.speed;
            yield return StartCoroutine(player.MoveAbsoluteDistance(moveDistance, moveTime));
        }

        // The game counter also counts tutorial rounds and is read by ShowGameOverMenu to space
        // out promos.
        int numGamesPlayed = PlayerConfig.Get<int>("NumGamesPlayed", 0);
        PlayerConfig.Set<int>("NumGamesPlayed", numGamesPlayed + 1);

        GetContext().GetEventDispatcher().DispatchEvent(new GameEndedEvent());
        player.EnterGameOverState();
        MasterAudio.PlaySound("Straw_Missed2");

        // After a level-up the reward menu is polled each frame until hidden; if its reward ad was
        // watched, the level goes up again and the menu is shown a second time. A rewarded round
        // skips the interstitial ad in GameOver.
        if (!IsTutorial) {
            bool rewarded = false;
            if (didLevelUp) {
                rewarded = true;
                didLevelUp = false;
                yield return new WaitForSeconds(1);
                UIManager.Main.ShowMenu<RewardMenu>();
                while (UIManager.Main.GetMenu<RewardMenu>().IsVisible()) {
                    yield return null;
                }

                if (UIManager.Main.GetMenu<RewardMenu>().WatchedRewardAd) {
                    GetContext().GetService<PlayerLevelService>().IncrementLevel();
                    yield return new WaitForSeconds(0.5f);
                    UIManager.Main.ShowMenu<RewardMenu>();
                    while (UIManager.Main.GetMenu<RewardMenu>().IsVisible()) {
                        yield return null;
                    }
                }
                UIManager.Main.GetMenu<RewardMenu>().WatchedRewardAd = false;
                yield return new WaitForSeconds(1);
            }
            else {
                MasterAudio.FadeAllPlaylistsToVolume(0, 0.3f);
                MasterAudio.PlaySound("GameOver_String", 1f, null, 0.1f);
            }

            GameOver(rewarded);
        } else {
            // A tutorial round ends by starting another tutorial round.
            RestartGame(true, false);
        }
    }

    void GameOver(bool rewarded) {
        player.EnterGameOverState();
        gameActive = false;
        UIManager.Main.HideMenu<GameUIMenu>();

        var unlockablesService = GetContext().GetService<UnlockablesService>();
        if (!IsTutorial) {
            Cydalor.Core.Analytics.Analytics.Main.LogEvent("GameOver", Cydalor.Core.Analytics.Analytics.MakeParams(new string[] {
                "Score", Score.Current.ToString(),
                "BestEverScore", Score.BestEver.ToString(),
                "BestTodayScore", Score.BestToday.ToString(),
                "CharactersUnlocked", unlockablesService.GetNumUnlockedCharacters().ToString()
            }));
        }

        // Only the shown-ad callback records the display time, so after a failed ad the timer is
        // unchanged and the next game over may try again.
        if (PlayerConfig.Get<bool>("AdsEnabled", true) && CanShowAd() && !rewarded) {
            AdManager.Main.ShowAd("Interstitial", null, (rewardReceived, rewardParams) => {
				lastAdDisplayTime = Time.time;
				displayedFirstAd = true;
                ShowGameOverMenu(rewarded);
            },() => {
                ShowGameOverMenu(rewarded);
            });
        } else {
            ShowGameOverMenu(rewarded);
        }
    }

	/// <summary>
	/// Before the first ad the gap since Start must exceed Ads.TimeUntilFirstAd (default 30 s),
	/// afterwards Ads.TimeBetweenAdsSeconds (default 120 s); with the defaults, 125 s after the
	/// last ad returns true. The comparison is strict.
	/// </summary>
	bool CanShowAd() {
		if (IsTutorial) {
			return false;
		}

		var timeBetweenAds = AppConfig.Get<float>("Ads.TimeBetweenAdsSeconds", 120);
		var timeUntilFirstAd = AppConfig.Get<float>("Ads.TimeUntilFirstAd", 30);

		var timeSinceLastAd = Time.time - lastAdDisplayTime;
		var requiredTimeSinceLastAd = timeBetweenAds;
		if (!displayedFirstAd) {
			requiredTimeSinceLastAd = timeUntilFirstAd;
		}

		if (timeSinceLastAd > requiredTimeSinceLastAd) {
			return true;
		}

		return false;
	}

    /// <summary>
    /// A rewarded round offers the rate promo until the game is rated; otherwise every Nth game
    /// offers a store promo when a new player is available, where N defaults to 4 so games 4, 8 and
    /// 12 qualify. The game-over menu is shown in every case.
    /// </summary>
    void ShowGameOverMenu(bool rewarded) {
        var numGamesPlayed = PlayerConfig.Get<int>("NumGamesPlayed", 0);
        var numRunsBetweenPromos = AppConfig.Get<int>("Gameplay.NumRunsBetweenPromos", 4);
        var hasRated = PlayerConfig.Get<bool>("HasRatedGame", false);

        if (rewarded && hasRated == false) {
            UIManager.Main.ShowMenu<RatePromoMenu>();
        } else if (numGamesPlayed > 0 && numGamesPlayed % numRunsBetweenPromos == 0) {
            UnlockablesService unlockableService = GetContext().GetService<UnlockablesService>();
            UnlockablePlayer playerToUnlock = unlockableService.GetRandomNewPlayer();
            if (playerToUnlock != null)
                UIManager.Main.ShowMenu<StorePromoMenu>(null, playerToUnlock);
        }

        UIManager.Main.ShowMenu<GameOverMenu>();
    }

    /// <summary>
    /// Polled once per frame: a press that is not over UI while GameUIMenu is visible starts
    /// growth, and releasing after that stops it and ends the coroutine.
    /// </summary>
    IEnumerator ExpandStraw() {
        bool startedExpanding = false;
        while (true) {
            // If we press down or have pressed down this frame
            if (Input.GetMouseButtonDown(0) && !IsMouseOverUI() && UIManager.Main.GetMenu<GameUIMenu>().isVisible) {
                if (!gameActive) {
                    gameActive = true;
                    UIManager.Main.GetMenu<GameUIMenu>().EnterGameActiveState();
                }
                player.StartExpandingStraw();
                startedExpanding = true;
            } else if (startedExpanding && !Input.GetMouseButton(0)) {
                player.StopExpandingStraw();
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// The tutorial grows the straw by itself after half a second instead of reading input.
    /// </summary>
    IEnumerator ExpandStrawTutorialMode() {
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(player.ExpandToWin());
    }

    IEnumerator InsertStrawIntoGround() {
        yield return StartCoroutine(player.InsertStrawIntoGround());
    }  

    /// <summary>
    /// Every panner moves by the same distance, so all layers stay in step.
    /// </summary>
    void OnPlayerMoved(Player player, float distance) {
        distanceTravelled += distance;
        foreach (var p in LevelPanner.AllPanners) {
            p.Pan(distance);
        }
    }

    /// <summary>
    /// A missing timestamp or one earlier than midnight today clears BestToday and stores now; for
    /// example, a last update at 23:00 yesterday resets the score. The IsSet check covers a first
    /// run, where the default of now would not compare as earlier.
    /// </summary>
    void UpdateTodaysBestScore() {
        var lastUpdated = PlayerConfig.Get<long>("TodaysBestScoreLastUpdate", DateTime.Now.Ticks);
        if (new DateTime(lastUpdated).CompareTo(DateTime.Today) < 0 || !PlayerConfig.IsSet("TodaysBestScoreLastUpdate")) {
            Score.BestToday = 0;
            PlayerConfig.Set<long>("TodaysBestScoreLastUpdate", DateTime.Now.Ticks);
        }
    }

    /// <summary>
    /// Only best-ever scores are sent, and only when a leaderboard id is configured and social
    /// services are available.
    /// </summary>
    void OnScoreChanged(ScoreChangedEvent evt) {
        var leaderboardId = AppConfig.Get<string>("App.MainLeaderboardIDAndroid", null);
        if (leaderboardId != null && evt.scoreType == ScoreType.BestEver && SocialGameServices.Main.IsAvailable()) {
            SocialGameServices.Main.ReportScore(leaderboardId, evt.score);
        }
    }

    /// <summary>
    /// The prefab comes from the active unlockable player; spawn listeners are notified through the
    /// static onSpawnedDelegate.
    /// </summary>
    void SpawnPlayer() {
        var spawnPoint = SpawnPoint.GetSpawnPoint("player");
        var unlockablesService = GetContext().GetService<UnlockablesService>();
        var playerPrefab = unlockablesService.GetCurrentPlayerPrefab();
        if (playerPrefab != null) {
            player = spawnPoint.Spawn<Player>(playerPrefab);
            Player.onSpawnedDelegate(player);
        } else {
            throw new ArgumentNullException("Player prefab not found: " + unlockablesService.ActivePlayer().Id);
        }
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so values 1 to Length - 1 are drawn and 0
    /// is never picked; the loop repeats until the value differs from the current theme.
    /// </summary>
    void SetNewTheme() {
        var themes = Enum.GetValues(typeof(Theme));
        var newTheme = this.theme;
        while (newTheme == this.theme) {
            newTheme = (Theme)UnityEngine.Random.Range(1, themes.Length);
        }
        this.theme = newTheme;
    }

    /// <summary>
    /// The raycast only hits colliders on the UI layer, so presses on in-world UI do not grow the
    /// straw.
    /// </summary>
    private bool IsMouseOverUI() {
        return Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), Mathf.Infinity, 1 << LayerMask.NameToLayer("UI"));
    }
}
