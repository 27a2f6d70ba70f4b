/// <summary>
/// Logs the current and best scores when shown; restarting hides it and dispatches a restart with
/// tutorial mode and main menu both off.
/// </summary>
public class GameOverMenu : Cydalor.Core.UI.Menu {

	public override void Show(object param) {
		base.Show(param);
		Logger.Log(string.Format("[GameOver] Score {0}, best ever {1}, best today {2}", Score.Current, Score.BestEver, Score.BestToday));
	}

	public void OnRestartPressed() {
		Hide();
		GetContext().GetEventDispatcher().DispatchEvent(new RestartGameEvent(false, false));
	}
}
