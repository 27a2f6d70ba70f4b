/*
 * Shows the current level's reward: oil is added, or a reward player is unlocked, and either is
 * logged. The ad button plays a reward ad, records its outcome and then hides the menu.
 */
using Cydalor.Core.Ads;

/// <summary>
/// Grants the reward of the current level when shown; a watched reward ad earns one more level.
/// </summary>
public class RewardMenu : Cydalor.Core.UI.Menu {

	public bool WatchedRewardAd;

	public override void Show(object param) {
		base.Show(param);
		PlayerLevelService levelService = GetContext().GetService<PlayerLevelService>();
		Reward reward = levelService.GetRewardForCurrentLevel();
		if (reward.type == Reward.RewardType.Oil) {
			levelService.AddOil(reward.amount);
			Logger.Log("[Reward] Level " + levelService.GetCurrentLevel() + ": " + reward.amount + " oil");
		} else if (reward.player != null) {
			UnlockablesService.Unlock(reward.player.Id);
			Logger.Log("[Reward] Level " + levelService.GetCurrentLevel() + ": player " + reward.player.Id);
		}
	}

	public void OnWatchAdPressed() {
		AdManager.Main.ShowAd("Reward", null, (rewarded, rewardParams) => {
			// Set before Hide, so the outcome is already stored when the menu hides.
			WatchedRewardAd = rewarded;
			Hide();
		}, () => {
			Logger.Log("[Reward] No reward ad available");
		});
	}

	public void OnClosePressed() {
		Hide();
	}
}
