// Stand-in for Unibill's PurchasableItem (asset-store billing package), written from its callers
// in src/ (BillingManager, BankManager, FreezerBuyCoinsNotice, RmtMessages).

/// <summary>
/// One product of the inventory: its store id, its name and its price as the store shows it.
/// </summary>
public class PurchasableItem
{
    public string Id { get; private set; }
    public string name { get; private set; }
    public string localizedPriceString { get; private set; }

    internal PurchasableItem(string id, string name, string localizedPriceString)
    {
        Id = id;
        this.name = name;
        this.localizedPriceString = localizedPriceString;
    }
}
