/// <summary>
/// Rating sets and saves the HasRatedGame flag before hiding, while closing only hides.
/// </summary>
public class RatePromoMenu : Cydalor.Core.UI.Menu {

	public void OnRatePressed() {
		PlayerConfig.Set("HasRatedGame", true);
		PlayerConfig.Save();
		Hide();
	}

	public void OnClosePressed() {
		Hide();
	}
}
