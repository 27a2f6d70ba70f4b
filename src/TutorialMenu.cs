/// <summary>
/// A tutorial overlay that logs a hint as the straw starts and stops growing and guards quitting.
/// Show disarms the quit button and ActivateQuitButton arms it, logging only the first time. Only
/// an armed press hides the menu and dispatches a RestartGameEvent.
/// </summary>
public class TutorialMenu : Cydalor.Core.UI.Menu {

	private bool quitButtonActive;

	public override void Show(object param) {
		base.Show(param);
		quitButtonActive = false;
	}

	public void OnStartExpandingStraw() {
		Logger.Log("[Tutorial] Hold to grow the straw");
	}

	public void OnStoppedExpandingStraw() {
		Logger.Log("[Tutorial] Release to drive it into the oil");
	}

	public void ActivateQuitButton() {
		if (!quitButtonActive) {
			Logger.Log("[Tutorial] Quit button active");
		}
		quitButtonActive = true;
	}

	public void OnQuitPressed() {
		if (!quitButtonActive) {
			return;
		}
		Hide();
		GetContext().GetEventDispatcher().DispatchEvent(new RestartGameEvent(false, true));
	}
}
