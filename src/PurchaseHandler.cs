/// <summary>
/// Purchase handlers: one turns ads off and saves the player's values at once, and the other
/// unlocks the bought player by its id.
/// </summary>
public abstract class PurchaseHandler {

	public abstract void HandlePurchase(string purchaseID);
}

public class RemoveAdsHandler : PurchaseHandler {

	public override void HandlePurchase(string purchaseID) {
		PlayerConfig.Set("AdsEnabled", false);
		PlayerConfig.Save();
	}
}

public class PurchasePlayerHandler : PurchaseHandler {

	public override void HandlePurchase(string purchaseID) {
		UnlockablesService.Unlock(purchaseID);
	}
}
