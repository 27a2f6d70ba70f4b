/*
 * Connects the game's store interface to Google in-app billing. RefreshPurchaseData subscribes
 * handlers to GoogleIABManager events and starts billing. Once billing is reported supported, it
 * queries inventory for a fixed set of product keys, and the success handler fills
 * mProductListings and mPreviousPurchases for GetProduct and RestorePurchases to read. Store item
 * ids map to Android product keys through AppConfig paths of the form
 * Store.StoreItems.{id}.Platform.Android.ProductKey. Purchase results and inventory failures are
 * queued on _actionQueue and run only when Update flushes it. purchasingProductID carries the
 * store id from PerformPurchase to those callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using storeRT;
using UnityEngine;

/// <summary>
/// A purchase plugin for Android platform.
/// </summary>
public class PurchasePluginAndroid : PurchasePlugin
{
	/// <summary>
	/// Must run before Update or any queued callback, because the queue used by both is created
	/// here.
	/// </summary>
	public override void Init()
	{
		_actionQueue = new ActionQueue();
	}

	public override void RefreshPurchaseData()
	{
		string publicKey = AppConfig.Get<string>("Store.AndroidPublicKey", null);
		GoogleIAB.enableLogging(true);
		// Handlers are attached before GoogleIAB.init at the end, so the billing-support events
		// that init leads to find a subscriber.
		GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySuccess;
		GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += OnPurchaseConsumed;
		GoogleIABManager.consumePurchaseFailedEvent += OnPurchaseConsumeFailed;
		GoogleIABManager.billingSupportedEvent += delegate
		{
			_billingSupported = true;
			GoogleIAB.setAutoVerifySignatures(true);
			// The keys queried come from this list, not from config, so GetProduct can only find
			// listings for keys that appear here.
			string[] items = new string[]
			{
				"com.brinonor.oilhunt.frank",
				"com.brinonor.oilhunt.ufo",
				"com.brinonor.oilhunt.devilt",
				"com.brinonor.oilhunt.fruit",
				"com.brinonor.oilhunt.frog",
				"com.brinonor.oilhunt.caveman",
				"com.brinonor.oilhunt.hippo",
				"com.brinonor.oilhunt.bunny",
				"com.brinonor.oilhunt.knight",
				"com.brinonor.oilhunt.pelican",
				"com.brinonor.oilhunt.penguin",
				"com.brinonor.oilhunt.pig",
				"com.brinonor.oilhunt.goat",
				"com.brinonor.oilhunt.vampire",
				"com.brinonor.oilhunt.alien"
			};
			GoogleIAB.queryInventory(items);
		};
		GoogleIABManager.billingNotSupportedEvent += delegate(string err)
		{
			_billingSupported = false;
			// Refresh is still reported as finished, with no listings loaded, and CanPurchase then
			// returns false.
			purchaseDataRefreshedDelegate();
		};
		GoogleIAB.init(publicKey);
	}

	public override bool CanPurchase()
	{
		return _billingSupported;
	}

	public override void RestorePurchases()
	{
		// Owned purchases whose Google key maps to no configured store item are skipped. The
		// restored callback fires once, after all matches.
		foreach (GooglePurchase purchase in mPreviousPurchases)
		{
			string productId = GetProductIdFromAndroidProductKey(purchase.productId);
			if (productId != null)
			{
				purchaseCompletedDelegate(productId);
			}
		}
		purchaseRestoredDelegate();
	}

	/// <summary>
	/// Linear scan over configured store items. If item "X" has ProductKey "k", then "k" maps to
	/// "X". Returns null when no item matches.
	/// </summary>
	private string GetProductIdFromAndroidProductKey(string androidProductKey)
	{
		foreach (KeyValuePair<string, object> item in AppConfig.Get<Config>("Store.StoreItems", new Config(null)))
		{
			if (AppConfig.Get<string>(string.Format("Store.StoreItems.{0}.Platform.Android.ProductKey", item.Key), null) == androidProductKey)
			{
				return item.Key;
			}
		}
		return null;
	}

	public override void PerformPurchase(string purchaseID)
	{
		string androidProductKey = AppConfig.Get<string>(string.Format("Store.StoreItems.{0}.Platform.Android.ProductKey", purchaseID), null);
		string errorMessage = AppConfig.Get<string>("Store.GenericPurchaseErrorMessage", "Sorry, we could not complete your\npurchase at this time.");
		// An unconfigured item fails at once with the generic message, without calling Google.
		if (androidProductKey == null)
		{
			purchaseFailedDelegate(purchaseID, errorMessage);
			return;
		}
		// Stored because the success callback reports this store id rather than the Google product
		// key.
		purchasingProductID = purchaseID;
		GoogleIAB.purchaseProduct(androidProductKey);
	}

	public override PurchaseItem GetProduct(string purchaseID)
	{
		string androidProductKey = AppConfig.Get<string>(string.Format("Store.StoreItems.{0}.Platform.Android.ProductKey", purchaseID), null);
		if (androidProductKey == null)
		{
			Logger.Log(string.Format("Android product key not configured for purchaseID '{0}'", purchaseID));
			return null;
		}
		GoogleSkuInfo googleSkuInfo = null;
		// Null is returned both for an unconfigured item and for a listing not yet loaded.
		if (mProductListings != null && mProductListings.ContainsKey(androidProductKey))
		{
			googleSkuInfo = mProductListings[androidProductKey];
		}
		if (googleSkuInfo == null)
		{
			Logger.Log(string.Format("Product listing not loaded for Android product key '{0}'", androidProductKey));
			return null;
		}
		return new PurchaseItem(purchaseID)
		{
			title = googleSkuInfo.title,
			price = googleSkuInfo.price,
			description = googleSkuInfo.description
		};
	}

	private void OnQueryInventorySuccess(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		// A null or empty SKU list is reported as an error and leaves the earlier listings and
		// flags unchanged.
		if (skus == null || skus.Count <= 0)
		{
			string errorStr = "Android products refreshed but got empty products list";
			errorRefreshingPurchaseDataDelegate(errorStr);
			return;
		}
		foreach (GooglePurchase purchase in purchases)
		{
			Debug.Log("OWNED ITEM: " + purchase.productId);
		}
		mPreviousPurchases = purchases;
		// The map is rebuilt on each refresh. Dictionary.Add throws if two SKUs share a product
		// id.
		mProductListings.Clear();
		foreach (GoogleSkuInfo sku in skus)
		{
			mProductListings.Add(sku.productId, sku);
		}
		string productIds = string.Join(",", skus.Select(x => x.productId).ToArray());
		Logger.Log("Android products refreshed. Got " + skus.Count + "items. {" + productIds + "} and " + purchases.Count + " Purchases");
		initialized = true;
		purchaseDataRefreshedDelegate();
	}

	public override void Update()
	{
		// Queued billing callbacks run here, on the thread that calls Update.
		_actionQueue.Flush();
	}

	private void OnQueryInventoryFailed(string err)
	{
		_actionQueue.QueueAction(delegate
		{
			string errorStr = "Error refreshing store products: " + err;
			errorRefreshingPurchaseDataDelegate(errorStr);
		});
	}

	private void OnPurchaseSucceeded(GooglePurchase purchase)
	{
		_actionQueue.QueueAction(delegate
		{
			Debug.Log("Purchase Succeeded: " + purchase.productId);
			purchaseCompletedDelegate(purchasingProductID);
		});
	}

	private void OnPurchaseFailed(string message, int response)
	{
		_actionQueue.QueueAction(delegate
		{
			Debug.Log("Purchase Failed: " + message);
			// Failure is reported only while a purchase is in flight. Clearing the id afterwards
			// means a repeated failure callback reports nothing.
			if (purchasingProductID != null)
			{
				string errorMessage = AppConfig.Get<string>("Store.GenericPurchaseErrorMessage", "Sorry, we could not complete your\npurchase at this time.");
				purchaseFailedDelegate(purchasingProductID, errorMessage);
				purchasingProductID = null;
			}
		});
	}

	private void OnPurchaseConsumed(GooglePurchase purchase)
	{
	}

	private void OnPurchaseConsumeFailed(string error)
	{
	}

	/// <summary>
	/// Keyed by Google product id and filled only by a successful inventory query.
	/// </summary>
	private Dictionary<string, GoogleSkuInfo> mProductListings = new Dictionary<string, GoogleSkuInfo>();
	private Dictionary<string, string> mIdentifierMap = new Dictionary<string, string>();
	private bool _billingSupported;
	private string purchasingProductID;
	private bool initialized;
	private ActionQueue _actionQueue;
	private List<GooglePurchase> mPreviousPurchases;
}
