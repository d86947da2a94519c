// Stand-in for the Unibill billing plug-in (plain, not the vendor's code). There is no store: it answers UNPAID.
// Initialise reads the inventory (Resources "unibillInventory.json", the path the game checks: by Unity's rule the
// file src/Resources/unibillInventory.json.txt) and reports ready;
// initiatePurchase fails; purchase counts stay 0; restoreTransactions reports no purchases.
// TESTS ONLY: `Unibiller.paid = true` makes initiatePurchase complete the purchase and count it. Nothing in the
// game or the start sets it. Counts are only those of purchases made through it in this run, per
// Application.persistentDataPath (a new path is a new device); nothing stored on the device is read.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using Unibill;

public enum UnibillState { SUCCESS }

public enum PurchaseType { Consumable, NonConsumable }

public class PurchasableItem
{
    public string Id, name, localizedPriceString;
    public PurchaseType PurchaseType;
}

public class PurchaseEvent
{
    public PurchasableItem PurchasedItem { get; private set; }
    public string Receipt { get; private set; }
    public PurchaseEvent(PurchasableItem item, string receipt) { PurchasedItem = item; Receipt = receipt; }
}

public class PurchaseFailedEvent
{
    public PurchasableItem PurchasedItem { get; private set; }
    public string Reason { get; private set; }
    public PurchaseFailedEvent(PurchasableItem item, string reason) { PurchasedItem = item; Reason = reason; }
}

public static class Unibiller
{
    // TESTS ONLY: true makes purchases complete (see the top of this file).
    public static bool paid = false;

    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static event Action<PurchasableItem> onPurchaseDeferred;
    public static event Action<PurchaseFailedEvent> onPurchaseFailed;
    public static event Action<bool> onTransactionsRestored;

    static readonly Dictionary<string, int> counts = new Dictionary<string, int>();
    static PurchasableItem[] items;
    static UnibillConfiguration configuration;

    public static PurchasableItem[] AllPurchasableItems { get { Load(); return items; } }
    public static UnibillConfiguration UnibillConfiguration { get { Load(); return configuration; } }

    public static void Initialise(object runtimeProducts = null)
    {
        // Handlers left by objects destroyed since the last start (e.g. a reset host) are dropped.
        onBillerReady = Live(onBillerReady);
        onPurchaseCompleteEvent = Live(onPurchaseCompleteEvent);
        onPurchaseDeferred = Live(onPurchaseDeferred);
        onPurchaseFailed = Live(onPurchaseFailed);
        onTransactionsRestored = Live(onTransactionsRestored);
        Load();
        Debug.Log("Unibiller.Initialise: " + items.Length + " items");
        if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
    }

    public static void initiatePurchase(PurchasableItem item)
    {
        Debug.Log("Unibiller.initiatePurchase " + item.Id);
        if (!paid)
        {
            if (onPurchaseFailed != null) onPurchaseFailed(new PurchaseFailedEvent(item, "BILLING_UNAVAILABLE"));
            return;
        }
        counts[CountKey(item.Id)] = GetPurchaseCount(item.Id) + 1;
        if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent(item, "test-receipt-" + item.Id));
    }

    public static int GetPurchaseCount(string id) { int n; return counts.TryGetValue(CountKey(id), out n) ? n : 0; }
    public static int GetPurchaseCount(PurchasableItem item) { return GetPurchaseCount(item.Id); }

    public static void restoreTransactions()
    {
        Debug.Log("Unibiller.restoreTransactions");
        if (onTransactionsRestored != null) onTransactionsRestored(paid);
    }

    static string CountKey(string id) { return Application.persistentDataPath + "|" + id; }

    static T Live<T>(T handlers) where T : Delegate
    {
        if (handlers == null) return null;
        Delegate live = null;
        foreach (Delegate h in handlers.GetInvocationList())
        {
            UnityEngine.Object target = h.Target as UnityEngine.Object;
            if (ReferenceEquals(target, null) || target != null) live = Delegate.Combine(live, h);
        }
        return (T)live;
    }

    // Inventory: {"items":[{"id","name","description","price","purchaseType"}], "currencies":[{"id","mappings":{itemId:amount}}]}
    static void Load()
    {
        if (items != null) return;
        TextAsset asset = Resources.Load<TextAsset>("unibillInventory.json");
        items = new PurchasableItem[0];
        configuration = new UnibillConfiguration();
        if (asset == null) return;
        using (JsonDocument doc = JsonDocument.Parse(asset.text))
        {
            List<PurchasableItem> list = new List<PurchasableItem>();
            foreach (JsonElement e in doc.RootElement.GetProperty("items").EnumerateArray())
                list.Add(new PurchasableItem
                {
                    Id = e.GetProperty("id").GetString(),
                    name = e.GetProperty("name").GetString(),
                    localizedPriceString = e.GetProperty("price").GetString(),
                    PurchaseType = (PurchaseType)Enum.Parse(typeof(PurchaseType), e.GetProperty("purchaseType").GetString())
                });
            items = list.ToArray();
            foreach (JsonElement c in doc.RootElement.GetProperty("currencies").EnumerateArray())
            {
                VirtualCurrency currency = new VirtualCurrency { currencyId = c.GetProperty("id").GetString() };
                foreach (JsonProperty m in c.GetProperty("mappings").EnumerateObject()) currency.mappings[m.Name] = m.Value.GetDecimal();
                configuration.currencies.Add(currency);
            }
        }
    }
}

namespace Unibill
{
    public class VirtualCurrency
    {
        public string currencyId;
        public Dictionary<string, decimal> mappings = new Dictionary<string, decimal>();
    }

    public class UnibillConfiguration
    {
        public List<VirtualCurrency> currencies = new List<VirtualCurrency>();
        public VirtualCurrency getCurrency(string id) { return currencies.Find(c => c.currencyId == id); }
    }
}
