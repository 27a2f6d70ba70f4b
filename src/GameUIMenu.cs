/*
 * The in-game menu logs prompts, perfect hits and changes to the current score.
 */
using Cydalor.Core.Event;

public class GameUIMenu : Cydalor.Core.UI.Menu {

	private EventHandle<ScoreChangedEvent> scoreChangedHandle;

	protected override void OnEnable() {
		base.OnEnable();
		// The handle is kept so that OnDisable can remove exactly this subscription, so score
		// changes are logged only while the menu is enabled.
		scoreChangedHandle = GetContext().GetEventDispatcher().Subscribe<ScoreChangedEvent>(OnScoreChanged);
	}

	protected override void OnDisable() {
		base.OnDisable();
		GetContext().GetEventDispatcher().Unsubscribe(scoreChangedHandle);
	}

	public void EnterGameInactiveState() {
		Logger.Log("[GameUI] Hold to grow the straw");
	}

	public void EnterGameActiveState() {
		Logger.Log("[GameUI] Release to drive it into the ground");
	}

	public void OnPerfectHit(Straw straw) {
		Logger.Log("[GameUI] Perfect!");
	}

	private void OnScoreChanged(ScoreChangedEvent evt) {
		if (evt.scoreType == ScoreType.Current) {
			Logger.Log("[GameUI] Score: " + evt.score);
		}
	}
}
