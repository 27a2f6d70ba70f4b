/*
 * Wires the Android store plugin to this manager and passes each completed purchase to the handler
 * registered under the name the app config gives for that item. Init must run first, because only
 * Init creates the plugin that Update, Purchase and GetProduct use. After that, Update pumps the
 * plugin every frame. A successful data refresh raises purchaseManagerInitialized and, when buying
 * is possible, restores earlier purchases.
 */
using System;
using System.Collections.Generic;
using storeRT;

/// <summary>
/// Runs the store plugin and hands each completed purchase to the handler named by
/// Store.StoreItems.&lt;id&gt;.Handler.
/// </summary>
public class PurchaseManager : SingletonMonoBehaviour<PurchaseManager> {

	public event Action purchaseManagerInitialized;
	public event Action purchaseManagerFailedToInitialize;

	private PurchasePlugin plugin;
	private Dictionary<string, PurchaseHandler> handlers = new Dictionary<string, PurchaseHandler>();

	public void Init() {
		plugin = new PurchasePluginAndroid();
		plugin.purchaseDataRefreshedDelegate = OnPurchaseDataRefreshed;
		plugin.errorRefreshingPurchaseDataDelegate = OnErrorRefreshingPurchaseData;
		plugin.purchaseCompletedDelegate = OnPurchaseCompleted;
		plugin.purchaseFailedDelegate = OnPurchaseFailed;
		plugin.purchaseRestoredDelegate = () => Logger.Log("[Store] Purchases restored");
		plugin.Init();
		plugin.RefreshPurchaseData();
	}

	private void Update() {
		if (plugin != null) {
			plugin.Update();
		}
	}

	public void RegisterPurchaseHandler(PurchaseHandler handler, string handlerName) {
		handlers[handlerName] = handler;
	}

	public void Purchase(string purchaseID) {
		Logger.Log("[Store] Purchasing " + purchaseID);
		plugin.PerformPurchase(purchaseID);
	}

	public PurchaseItem GetProduct(string purchaseID) {
		return plugin.GetProduct(purchaseID);
	}

	private void OnPurchaseDataRefreshed() {
		if (purchaseManagerInitialized != null) {
			purchaseManagerInitialized();
		}
		if (plugin.CanPurchase()) {
			plugin.RestorePurchases();
		}
	}

	private void OnErrorRefreshingPurchaseData(string error) {
		Logger.Log("[Store] " + error);
		if (purchaseManagerFailedToInitialize != null) {
			purchaseManagerFailedToInitialize();
		}
	}

	private void OnPurchaseCompleted(string purchaseID) {
		// The config's Handler string must equal the name given to RegisterPurchaseHandler, such
		// as "PurchasePlayerHandler"; an item with no configured name or no registered handler is
		// only logged.
		string handlerName = AppConfig.Get<string>("Store.StoreItems." + purchaseID + ".Handler", null);
		PurchaseHandler handler;
		if (handlerName != null && handlers.TryGetValue(handlerName, out handler)) {
			Logger.Log("[Store] Purchase completed: " + purchaseID);
			handler.HandlePurchase(purchaseID);
		} else {
			Logger.Log("[Store] No purchase handler for " + purchaseID);
		}
	}

	private void OnPurchaseFailed(string purchaseID, string message) {
		Logger.Log("[Store] Purchase of " + purchaseID + " failed: " + message);
	}
}
