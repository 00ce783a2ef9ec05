// Stand-in for the Google Play billing plug-in. There is no store here: a purchase fails as unpaid
// unless a test's own call sets `pays`; what was bought is owned until it is consumed.
using System;
using System.Collections.Generic;
using System.Linq;

public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased
	}

	public string productId;
	public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
}

public static class GoogleIABManager
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string> queryInventoryFailedEvent;
}

public static class GoogleIAB
{
	internal static bool pays;
	static HashSet<string> owned = new HashSet<string>();

	static GooglePurchase Purchase(string productId)
	{
		return new GooglePurchase { productId = productId, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
	}

	public static void init(string publicKey)
	{
		// publicKey is ignored and support is reported at once, inside this call; the plug-in
		// answers only after the store does.
		GoogleIABManager.billingSupportedEvent?.Invoke();
	}

	public static void queryInventory(string[] skus)
	{
		// Sku details always come back empty here; the plug-in returns them for the queried skus.
		GoogleIABManager.queryInventorySucceededEvent?.Invoke(skus.Where(owned.Contains).Select(Purchase).ToList(), new List<GoogleSkuInfo>());
	}

	public static void purchaseProduct(string productId)
	{
		if (!pays)
		{
			GoogleIABManager.purchaseFailedEvent?.Invoke("not paid");
			return;
		}
		owned.Add(productId);
		GoogleIABManager.purchaseSucceededEvent?.Invoke(Purchase(productId));
	}

	public static void consumeProduct(string productId)
	{
		if (owned.Remove(productId))
		{
			GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(Purchase(productId));
		}
		else
		{
			GoogleIABManager.consumePurchaseFailedEvent?.Invoke(productId + " is not owned");
		}
	}
}
