/*
 * Tracks oil drunk toward the next player level and lifetime totals for achievements. Each
 * PlayerDrinkOilEvt adds to the lifetime total and to current oil. Current oil is capped at the
 * next level's requirement. Reaching that requirement dispatches LeveledUpEvent and sets
 * didLevelUp, which ignores further drinks. When the game ends, the level is raised and oil
 * resets. Level lives in PlayerConfig; oil and achievement progress live in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cydalor.Core;

public class PlayerLevelRequirements {
	public float OilRequired;
}

/// <summary>
/// Re-publishes a drink with its delta clipped to the level cap.
/// </summary>
public class OilConsumedEvent : Cydalor.Core.Event.EventHelper<OilConsumedEvent> {
	public float Delta;
	public float Total;
}

public class LeveledUpEvent : Cydalor.Core.Event.EventHelper<LeveledUpEvent> {
	public int NewLevel;
}

public class Reward {
	public enum RewardType {
		NewPlayer,
		OldPlayer,
		Oil
	}

	public RewardType type;
	public UnlockablePlayer player;
	/// <summary>
	/// Set to the oil amount for Oil rewards and to 1 otherwise.
	/// </summary>
	public int amount;
}

public class PlayerLevelService : Service<PlayerLevelService> {
	
	/// <summary>
	/// Index i holds the oil needed to go from level i to i+1.
	/// </summary>
	public List<PlayerLevelRequirements> levels = new List<PlayerLevelRequirements>();
	
	private Cydalor.Core.Event.EventHandle<PlayerDrinkOilEvt> playerDrinkEvtHandle;
	private Cydalor.Core.Event.EventHandle<GameStartedEvent> gameStartedEvtHandle;
	private Cydalor.Core.Event.EventHandle<GameEndedEvent> gameEndedEvtHandle;

	/// <summary>
	/// Set once the threshold is reached; it blocks oil intake until OnGameEnded applies the level.
	/// </summary>
	private bool didLevelUp = false;

	/// <summary>
	/// Progress toward the next level. It is loaded in OnEnable and saved at game end or by AddOil,
	/// but SetOil alone does not save it.
	/// </summary>
	private float currentOilLevel;
	private float totalOilConsumedAllTime = 0;

	private UnlockablesService unlockablesService;

	private bool oil1Reported;
	private bool oil2Reported;
	private bool oil3Reported;
	private bool oil4Reported;
	private bool oil5Reported;
	private bool oil6Reported;
	private bool oil7Reported;
	
	/// <summary>
	/// After all seven tiers, every 300 extra oil counts as one more step.
	/// </summary>
	private int stepCount;
	private float stepOilConsumed;

	protected override void Awake() {
		base.Awake();
		totalOilConsumedAllTime = PlayerPrefs.GetFloat("TotalOilConsumedAllTime", 0f);
		
		stepCount = PlayerPrefs.GetInt("StepCountTieredAchievement", 0);
		stepOilConsumed = PlayerPrefs.GetFloat("StepOilConsumed", 0f);

		oil1Reported = PlayerPrefs.GetInt("Oil1Reported", 0) == 1;
		oil2Reported = PlayerPrefs.GetInt("Oil2Reported", 0) == 1;
		oil3Reported = PlayerPrefs.GetInt("Oil3Reported", 0) == 1;
		oil4Reported = PlayerPrefs.GetInt("Oil4Reported", 0) == 1;
		oil5Reported = PlayerPrefs.GetInt("Oil5Reported", 0) == 1;
		oil6Reported = PlayerPrefs.GetInt("Oil6Reported", 0) == 1;
		oil7Reported = PlayerPrefs.GetInt("Oil7Reported", 0) == 1;

		Config[] levelsConfig = AppConfig.Get<Config[]>( "Gameplay.Levels", null );

		foreach(Config config in levelsConfig) {
			// Each config entry yields one level; a missing OilRequired defaults to 1000.
			levels.Add( new PlayerLevelRequirements() {
				OilRequired = config.Get<float>("OilRequired", 1000f)
			});
		}
	}

	protected override void OnEnable () {
		base.OnEnable();
		playerDrinkEvtHandle = 	GetContext().GetEventDispatcher().Subscribe<PlayerDrinkOilEvt>(OnPlayerConsumedOil);
		gameStartedEvtHandle = 	GetContext().GetEventDispatcher().Subscribe<GameStartedEvent>(OnGameStarted);
		gameEndedEvtHandle = 	GetContext().GetEventDispatcher().Subscribe<GameEndedEvent>(OnGameEnded);
		currentOilLevel = PlayerPrefs.GetFloat("PlayerOilAmount", 0f);
	}
	
	protected override void OnDisable () {
		base.OnDisable();
		GetContext().GetEventDispatcher().Unsubscribe<PlayerDrinkOilEvt>( playerDrinkEvtHandle );
		GetContext().GetEventDispatcher().Unsubscribe<GameStartedEvent>( gameStartedEvtHandle );
		GetContext().GetEventDispatcher().Unsubscribe<GameEndedEvent>( gameEndedEvtHandle );
	}

	protected override void Start () {
		base.Start();

		// GetRewardForCurrentLevel depends on this lookup, so rewards need Start to have run.
		unlockablesService = GetContext().GetService<UnlockablesService>();
	}
	
	private void OnGameStarted( GameStartedEvent evt ) {
		PlayerLevelRequirements nextReq = GetNextLevelRequirements();
		float currentOil = GetCurrentOilAmount();
		// Saved oil may already meet the requirement, for example after AddOil. The level-up then
		// fires as soon as the game starts.
		if(currentOil >= nextReq.OilRequired) {
			GetContext().GetEventDispatcher().DispatchEvent( new LeveledUpEvent(){ NewLevel = GetCurrentLevel() + 1} );
			didLevelUp = true;
		}
	}

	private void OnGameEnded( GameEndedEvent evt ) {
		if(didLevelUp) {
			// The level is applied only here, and oil restarts at 0. Oil is saved whether or not a
			// level was gained.
			currentOilLevel = 0f;
			didLevelUp = false;
			SetLevel(GetCurrentLevel() + 1);
		}
		PlayerPrefs.SetFloat("PlayerOilAmount", currentOilLevel);
	}

	private void OnPlayerConsumedOil( PlayerDrinkOilEvt evt ) {
		// Tutorial drinking counts toward nothing.
		if(GetContext().GetService<GameplayService>().IsTutorial) {
			return;
		}

		if(didLevelUp) {
			return;
		}

		totalOilConsumedAllTime += evt.OilConsumedDelta;
		PlayerPrefs.SetFloat("TotalOilConsumedAllTime", totalOilConsumedAllTime);

		// Each tier reports once, even across restarts, and sets Oil8 to n/8 and Oil9 to n/18. One
		// large delta can cross several tiers; ascending order leaves the highest fraction last.
		if(totalOilConsumedAllTime > 50f && !oil1Reported) {
			oil1Reported = true;
			PlayerPrefs.SetInt("Oil1Reported", 1);
			SocialGameServices.Main.LogAchievement("Oil1");
			SocialGameServices.Main.LogAchievementProgress("Oil8", (1f/8f));
			SocialGameServices.Main.LogAchievementProgress("Oil9", (1f/18f));
		}

		if(totalOilConsumedAllTime > 75f && !oil2Reported) {
			oil2Reported = true;
			PlayerPrefs.SetInt("Oil2Reported", 1);
			SocialGameServices.Main.LogAchievement("Oil2");
			SocialGameServices.Main.LogAchievementProgress("Oil8", (2f/8f));
			SocialGameServices.Main.LogAchievementProgress("Oil9", (2f/18f));
		}

		if(totalOilConsumedAllTime > 150f && !oil3Reported) {
			oil3Reported = true;
			PlayerPrefs.SetInt("Oil3Reported", 1);
			SocialGameServices.Main.LogAchievement("Oil3");
			SocialGameServices.Main.LogAchievementProgress("Oil8", (3f/8f));
			SocialGameServices.Main.LogAchievementProgress("Oil9", (3f/18f));
		}

		if(totalOilConsumedAllTime > 225f && !oil4Reported) {
			oil4Reported = true;
			PlayerPrefs.SetInt("Oil4Reported", 1);
			SocialGameServices.Main.LogAchievement("Oil4");
			SocialGameServices.Main.LogAchievementProgress("Oil8", (4f/8f));
			SocialGameServices.Main.LogAchievementProgress("Oil9", (4f/18f));
		}

		if(totalOilConsumedAllTime > 300f && !oil5Reported) {
			oil5Reported = true;
			PlayerPrefs.SetInt("Oil5Reported", 1);
			SocialGameServices.Main.LogAchievement("Oil5");
			SocialGameServices.Main.LogAchievementProgress("Oil8", (5f/8f));
			SocialGameServices.Main.LogAchievementProgress("Oil9", (5f/18f));
		}

		if(totalOilConsumedAllTime > 400f && !oil6Reported) {
			oil6Reported = true;
			PlayerPrefs.SetInt("Oil6Reported", 1);
			SocialGameServices.Main.LogAchievement("Oil6");
			SocialGameServices.Main.LogAchievementProgress("Oil8", (6f/8f));
			SocialGameServices.Main.LogAchievementProgress("Oil9", (6f/18f));
		}

		if(totalOilConsumedAllTime > 500f && !oil7Reported) {
			oil7Reported = true;
			PlayerPrefs.SetInt("Oil7Reported", 1);
			SocialGameServices.Main.LogAchievement("Oil7");
			SocialGameServices.Main.LogAchievementProgress("Oil8", (7f/8f));
			SocialGameServices.Main.LogAchievementProgress("Oil9", (7f/18f));
		}

		if(oil7Reported) {
			stepOilConsumed += evt.OilConsumedDelta;
			PlayerPrefs.SetFloat("StepOilConsumed", stepOilConsumed);
			// Oil8 is completed and Oil9 advances by one eighteenth. Overflow is discarded: 290
			// plus 20 gives step 1 and Oil9 8/18, and the extra 10 is lost.
			if(stepOilConsumed > 300f) {
				stepCount += 1;
				stepOilConsumed = 0f;
				SocialGameServices.Main.LogAchievementProgress("Oil8", 1f);
				SocialGameServices.Main.LogAchievementProgress("Oil9", (7f + stepCount)/18f);
				PlayerPrefs.SetInt("StepCountTieredAchievement", stepCount);
				PlayerPrefs.SetFloat("StepOilConsumed", stepOilConsumed);
			}
		}

		PlayerLevelRequirements nextReq = GetNextLevelRequirements();
		float preTotalOil = GetCurrentOilAmount();

		// Clips at the requirement. With 90 held, 100 needed and a delta of 15, oil becomes 100
		// and the event reports 10. Its total becomes evt total minus 5.
		if(preTotalOil + evt.OilConsumedDelta >= nextReq.OilRequired) {
			SetOil(nextReq.OilRequired);
			float levelOilDelta = nextReq.OilRequired - preTotalOil;
			GetContext().GetEventDispatcher().DispatchEvent( new OilConsumedEvent(){ Delta = levelOilDelta, Total = evt.TotalOilConsumed - (evt.OilConsumedDelta - levelOilDelta)} );
			GetContext().GetEventDispatcher().DispatchEvent( new LeveledUpEvent(){ NewLevel = GetCurrentLevel() + 1} );
			didLevelUp = true;
		} else {
			// Kept in memory only; it is saved at game end.
			SetOil(preTotalOil + evt.OilConsumedDelta);
			GetContext().GetEventDispatcher().DispatchEvent( new OilConsumedEvent(){ Delta = evt.OilConsumedDelta, Total = evt.TotalOilConsumed} );
		}
	}

	public Reward GetRewardForCurrentLevel() {
		Reward.RewardType currentType = GetRewardTypeForCurrentLevel();
		Reward reward = new Reward(){ type = currentType };
		reward.amount = currentType == Reward.RewardType.Oil ? GetOilRewardAmount() : 1;
		reward.player = GetUnlockablePlayerOfType(currentType);
		return reward;
	}

	private Reward.RewardType GetRewardTypeForCurrentLevel() {
		// Levels listed in Gameplay.NewLevelRewards (default {1}) grant a player; all others grant
		// oil.
		int[] newLevelRewards = AppConfig.Get<int[]>("Gameplay.NewLevelRewards", new int[]{1});
		Reward.RewardType type = Reward.RewardType.NewPlayer;

		if(!newLevelRewards.Contains(GetCurrentLevel())) {
			type = Reward.RewardType.Oil;
		}
		
		return type;
	}

	private int GetOilRewardAmount() {
		int min = AppConfig.Get<int>("Gameplay.OilRewardRange.Min", 100);
		int max = AppConfig.Get<int>("Gameplay.OilRewardRange.Max", 1000);
		
		// Int Random.Range excludes max, so the +1 makes 100 to 1000 inclusive.
		return UnityEngine.Random.Range(min, max+1);
	}

	private UnlockablePlayer GetUnlockablePlayerOfType(Reward.RewardType type) {
		UnlockablePlayer player = null;

		// Falls back to the other kind when none is available; the result is null if both lists
		// are empty.
		if(type == Reward.RewardType.NewPlayer) {
			player = unlockablesService.GetRandomNewPlayer();
			if(player == null) {
				player = unlockablesService.GetRandomOldPlayer();
			}
		} else {
			player = unlockablesService.GetRandomOldPlayer();
			if(player == null) {
				player = unlockablesService.GetRandomNewPlayer();
			}
		}

		return player;
	}

	public PlayerLevelRequirements GetNextLevelRequirements() {
		// Past the configured levels the last requirement repeats; an empty list yields null.
		if(GetCurrentLevel() >= levels.Count) {
			return levels.LastOrDefault();
		}
		return levels[GetCurrentLevel()];
	}
	
	public void IncrementLevel() {
		PlayerConfig.Set( "PlayerLevel", GetCurrentLevel() + 1 );
	}

	public void SetLevel(int lvl) {
		PlayerConfig.Set( "PlayerLevel", lvl );
	}
	
	public void AddOil( float oil ) {
		currentOilLevel += oil;
		// Unlike SetOil, this saves immediately.
		PlayerPrefs.SetFloat("PlayerOilAmount", currentOilLevel);
	}

	public int GetCurrentLevel() {
		return PlayerConfig.Get<int>( "PlayerLevel", 0);
	}

	public float GetCurrentOilAmount() {
		return currentOilLevel;
	}

	public void SetOil(float oil) {
		currentOilLevel = oil;
	}
}
