/*
 * Promotes the UnlockablePlayer given to Show, logs its store title and price when PurchaseManager
 * has a listing for its id, and starts the purchase of that id on Buy.
 */
using storeRT;

/// <summary>
/// Offers the UnlockablePlayer it is shown with.
/// </summary>
public class StorePromoMenu : Cydalor.Core.UI.Menu {

	private UnlockablePlayer player;

	public override void Show(object param) {
		base.Show(param);
		// The cast throws unless the menu is shown with an UnlockablePlayer.
		player = (UnlockablePlayer)param;
		PurchaseItem product = PurchaseManager.Main.GetProduct(player.Id);
		Logger.Log("[StorePromo] " + player.Id + (product != null ? ": " + product.title + " " + product.price : ""));
	}

	public void OnBuyPressed() {
		PurchaseManager.Main.Purchase(player.Id);
	}

	public void OnClosePressed() {
		Hide();
	}
}
