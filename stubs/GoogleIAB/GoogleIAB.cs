// Stand-in for the Google Play in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). Billing is not rebuilt and nothing is ever paid:
// - init raises billingSupportedEvent; areSubscriptionsSupported is false;
// - queryInventory raises queryInventorySucceededEvent with no purchases and no sku infos, so the
//   shop keeps the prices from its own database;
// - purchaseProduct always raises purchaseFailedEvent (response 3, billing unavailable);
// - consumeProduct does nothing.
// Test hook: GoogleIABManager.RaisePurchaseSucceeded(purchase) raises purchaseSucceededEvent; only a
// test calls it.
using System;
using System.Collections.Generic;

public static class GoogleIAB
{
    public static void init(string publicKey)
    {
        GoogleIABManager.RaiseBillingSupported();
    }

    public static bool areSubscriptionsSupported()
    {
        return false;
    }

    public static void queryInventory(string[] skus)
    {
        GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
    }

    public static void purchaseProduct(string sku)
    {
        GoogleIABManager.RaisePurchaseFailed("Billing is not available in the stand-in: " + sku, 3);
    }

    public static void consumeProduct(string sku)
    {
    }
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;

    /// <summary>Test hook: raises purchaseSucceededEvent as if the purchase were paid.</summary>
    public static void RaisePurchaseSucceeded(GooglePurchase purchase)
    {
        purchaseSucceededEvent?.Invoke(purchase);
    }

    internal static void RaiseBillingSupported()
    {
        billingSupportedEvent?.Invoke();
    }

    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        queryInventorySucceededEvent?.Invoke(purchases, skus);
    }

    internal static void RaisePurchaseFailed(string error, int response)
    {
        purchaseFailedEvent?.Invoke(error, response);
    }
}

public class GooglePurchase
{
    public string productId { get; set; }
}

public class GoogleSkuInfo
{
    public string productId { get; set; }

    public string price { get; set; }

    public long priceAmountMicros { get; set; }
}
