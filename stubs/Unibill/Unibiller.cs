// Stand-in for Unibiller, the entry point of the Unibill asset-store billing package: a small
// replacement written from its caller in src/ (BillingManager).

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A billing stand-in that answers unpaid. Initialise reads the game's unibillInventory resource
/// (one product a line: id | name | localized price) and reports ready with those items, or
/// CRITICAL_ERROR when the resource is missing. initiatePurchase ends in onPurchaseFailed and
/// never in a completed purchase, unless a test has set TestPurchasesComplete. Every answer comes
/// in the next frame, as a store's would come later.
/// </summary>
public static class Unibiller
{
    public static event Action<UnibillState> onBillerReady;
    public static event Action<bool> onTransactionsRestored;
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<PurchasableItem> onPurchaseCancelled;
    public static event Action<PurchasableItem> onPurchaseFailed;

    /// <summary>
    /// Set only by a test's own call: purchases then complete (and count) instead of failing.
    /// </summary>
    public static bool TestPurchasesComplete;

    private static UnibillError[] sErrors = new UnibillError[0];
    private static readonly List<PurchasableItem> sItems = new List<PurchasableItem>();
    private static readonly Dictionary<string, int> sPurchaseCounts = new Dictionary<string, int>();

    /// <summary>
    /// The errors behind the last failure.
    /// </summary>
    public static UnibillError[] Errors
    {
        get { return sErrors; }
    }

    public static void Initialise()
    {
        TextAsset inventory = Resources.Load("unibillInventory") as TextAsset;
        if (inventory == null)
        {
            sErrors = new UnibillError[] { UnibillError.INVENTORY_MISSING };
            UnibillAnswers.Queue(delegate { Raise(onBillerReady, UnibillState.CRITICAL_ERROR); });
            return;
        }

        sItems.Clear();
        foreach (string raw in inventory.text.Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            string[] parts = line.Split('|');
            sItems.Add(new PurchasableItem(parts[0].Trim(), parts[1].Trim(), parts[2].Trim()));
        }
        UnibillAnswers.Queue(delegate { Raise(onBillerReady, UnibillState.SUCCESS); });
    }

    public static void initiatePurchase(string productId)
    {
        PurchasableItem item = sItems.Find(i => i.Id == productId);
        if (item == null)
        {
            Debug.LogError("Unibiller: no product " + productId + " in the inventory");
            item = new PurchasableItem(productId, productId, "");
        }

        if (TestPurchasesComplete)
        {
            int count;
            sPurchaseCounts.TryGetValue(productId, out count);
            sPurchaseCounts[productId] = count + 1;
            UnibillAnswers.Queue(delegate { Raise(onPurchaseComplete, item); });
            return;
        }

        sErrors = new UnibillError[] { UnibillError.BILLING_UNAVAILABLE };
        UnibillAnswers.Queue(delegate { Raise(onPurchaseFailed, item); });
    }

    /// <summary>
    /// Answers the listeners that are still alive: one whose object the engine has destroyed no
    /// longer hears.
    /// </summary>
    private static void Raise<T>(Action<T> listeners, T value)
    {
        if (listeners == null) return;
        foreach (Action<T> listener in listeners.GetInvocationList())
        {
            UnityEngine.Object owner = listener.Target as UnityEngine.Object;
            if (listener.Target is UnityEngine.Object && owner == null) continue;
            listener(value);
        }
    }

    /// <summary>
    /// How many times the item was bought: 0 unless a test let purchases complete.
    /// </summary>
    public static int GetPurchaseCount(PurchasableItem item)
    {
        int count;
        sPurchaseCounts.TryGetValue(item.Id, out count);
        return count;
    }
}
