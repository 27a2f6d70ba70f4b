/*
 * Defines the calls a store backend has to answer: initialise, refresh listings, check whether
 * buying is possible, buy, restore, and look up a product. Results come back through the public
 * delegate fields. PurchaseItem carries one product's display strings, and only its id is set on
 * construction.
 */
using System;

namespace storeRT {

	/// <summary>
	/// A store's purchase API. PurchaseManager sets the delegates.
	/// </summary>
	public abstract class PurchasePlugin {

		public Action purchaseDataRefreshedDelegate;
		public Action<string> errorRefreshingPurchaseDataDelegate;
		public Action<string> purchaseCompletedDelegate;
		public Action<string, string> purchaseFailedDelegate;
		public Action purchaseRestoredDelegate;

		public abstract void Init();
		public abstract void RefreshPurchaseData();
		public abstract bool CanPurchase();
		public abstract void RestorePurchases();
		public abstract void PerformPurchase(string purchaseID);
		public abstract PurchaseItem GetProduct(string purchaseID);

		/// <summary>
		/// Empty by default, so this does nothing for a backend that does not override it.
		/// </summary>
		public virtual void Update() {
		}
	}

	public class PurchaseItem {

		public string id;
		public string title;
		public string price;
		public string description;

		public PurchaseItem(string id) {
			this.id = id;
		}
	}
}
