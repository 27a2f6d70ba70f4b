/// <summary>
/// Hides itself, then dispatches the play-pressed event or asks the gameplay service for the
/// tutorial.
/// </summary>
public class PlayScreenMenu : Cydalor.Core.UI.Menu {

	public void OnPlayPressed() {
		Hide();
		GetContext().GetEventDispatcher().DispatchEvent(new PlayButtonPressedEvent());
	}

	public void OnTutorialPressed() {
		Hide();
		GetContext().GetService<GameplayService>().EnterTutorial();
	}
}
