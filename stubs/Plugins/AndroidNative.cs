// Stand-in for the Android native plugin's billing and dialogs: prints what it is asked; billing answers unpaid (nothing owned,
// a purchase comes back failed, restore finds nothing).
using System;
using System.Collections.Generic;

public class GooglePurchaseTemplate
{
    public string SKU;
    public string OriginalJson;
    public string Signature;
}

public class GoogleProductTemplate
{
    public string SKU;
    public string PriceCurrencyCode = string.Empty;
    public long PriceAmountMicros;
    public float Price;
}

public class BillingResult
{
    public bool IsSuccess;
    public int Response;
    public string Message;
    public GooglePurchaseTemplate Purchase;
}

public class AndroidInventory
{
    public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    internal List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();

    public bool IsProductPurchased(string sku)
    {
        return GetPurchaseDetails(sku) != null;
    }

    public GooglePurchaseTemplate GetPurchaseDetails(string sku)
    {
        return Purchases.Find(p => p.SKU == sku);
    }

    // Product details are not served: an unknown product carries only its SKU (no currency, price 0).
    public GoogleProductTemplate GetProductDetails(string sku)
    {
        return Products.Find(p => p.SKU == sku) ?? new GoogleProductTemplate { SKU = sku };
    }
}

public class AndroidInAppPurchaseManager
{
    public static Action<BillingResult> ActionBillingSetupFinished;
    public static Action<BillingResult> ActionRetrieveProducsFinished;
    public static Action<BillingResult> ActionProductPurchased;
    public static Action<BillingResult> ActionProductConsumed;
    public static readonly AndroidInAppPurchaseManager Client = new AndroidInAppPurchaseManager();

    public AndroidInventory Inventory = new AndroidInventory();

    public bool IsConnected { get; private set; }

    /// <summary>
    /// Succeeds at once: the setup listener runs before Connect returns, where the real plugin
    /// answers later from the billing service.
    /// </summary>
    public void Connect()
    {
        Console.WriteLine("[AndroidBilling] connect");
        IsConnected = true;
        Raise(ActionBillingSetupFinished, true, 0, "Setup successful", null);
    }

    /// <summary>
    /// Loads nothing: the inventory's product list is left as it was, and the listener is still
    /// told the refresh succeeded.
    /// </summary>
    public void RetrieveProducDetails()
    {
        Console.WriteLine("[AndroidBilling] retrieve products: " + Inventory.Purchases.Count + " owned");
        Raise(ActionRetrieveProducsFinished, true, 0, "Inventory refresh done", null);
    }

    /// <summary>
    /// Never buys: the listener gets failure code 6 with a purchase record that is not added to the
    /// inventory.
    /// </summary>
    public void Purchase(string sku)
    {
        GooglePurchaseTemplate purchase = new GooglePurchaseTemplate { SKU = sku, OriginalJson = "{\"productId\":\"" + sku + "\"}", Signature = string.Empty };
        Console.WriteLine("[AndroidBilling] purchase " + sku + ": failed");
        Raise(ActionProductPurchased, false, 6, "Purchase failed", purchase);
    }

    public void Consume(string sku)
    {
        GooglePurchaseTemplate purchase = Inventory.GetPurchaseDetails(sku);
        Console.WriteLine("[AndroidBilling] consume " + sku + (purchase != null ? "" : ": not owned"));
        if (purchase != null)
        {
            Inventory.Purchases.Remove(purchase);
            Raise(ActionProductConsumed, true, 0, "Consumed", purchase);
        }
        else
        {
            Raise(ActionProductConsumed, false, 8, "Item not owned", new GooglePurchaseTemplate { SKU = sku });
        }
    }

    private static void Raise(Action<BillingResult> action, bool success, int response, string message, GooglePurchaseTemplate purchase)
    {
        if (action != null)
        {
            action(new BillingResult { IsSuccess = success, Response = response, Message = message, Purchase = purchase });
        }
    }
}

public static class AndroidMessage
{
    public static void Create(string title, string message, string ok)
    {
        Console.WriteLine("[AndroidNative] message: " + title + " / " + message + " [" + ok + "]");
    }
}

public static class AndroidDialog
{
    public static void Create(string title, string message, string yes, string no)
    {
        Console.WriteLine("[AndroidNative] dialog: " + title + " / " + message + " [" + yes + "] [" + no + "]");
    }
}
