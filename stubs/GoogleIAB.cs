// Stand-in for the Google IAB billing plug-in, a billing service that is not rebuilt. It answers unpaid: a purchase
// fails unless a test itself marks the SKU paid in paidSkus, and paid SKUs come back as owned.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
	public string productId;
}

public class GoogleSkuInfo
{
	public string productId, title, price, description;
}

public static class GoogleIAB
{
	public static HashSet<string> paidSkus = new HashSet<string>();

	public static void init(string publicKey)
	{
		if (GoogleIABManager.billingSupportedEvent != null) GoogleIABManager.billingSupportedEvent();
	}

	public static void enableLogging(bool shouldEnable)
	{
	}

	public static void setAutoVerifySignatures(bool shouldVerify)
	{
	}

	/// <summary>
	/// A listing per asked SKU (no price is known here) and the owned purchases among them.
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		var purchases = new List<GooglePurchase>();
		var listings = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			listings.Add(new GoogleSkuInfo { productId = sku, title = sku, price = "", description = sku });
			if (paidSkus.Contains(sku)) purchases.Add(new GooglePurchase { productId = sku });
		}
		if (GoogleIABManager.queryInventorySucceededEvent != null) GoogleIABManager.queryInventorySucceededEvent(purchases, listings);
	}

	public static void purchaseProduct(string sku)
	{
		if (!paidSkus.Contains(sku))
		{
			if (GoogleIABManager.purchaseFailedEvent != null) GoogleIABManager.purchaseFailedEvent("unpaid", 1);
		}
		else if (GoogleIABManager.purchaseSucceededEvent != null)
		{
			GoogleIABManager.purchaseSucceededEvent(new GooglePurchase { productId = sku });
		}
	}
}

public static class GoogleIABManager
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string> queryInventoryFailedEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string, int> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;

	internal static void Reset()
	{
		billingSupportedEvent = null;
		billingNotSupportedEvent = null;
		queryInventorySucceededEvent = null;
		queryInventoryFailedEvent = null;
		purchaseSucceededEvent = null;
		purchaseFailedEvent = null;
		consumePurchaseSucceededEvent = null;
		consumePurchaseFailedEvent = null;
	}
}
