using UnityEngine;

/// <summary>
/// A store item: its purchase levels (cost and description of each), how far the player has
/// bought it, and whether it is equipped. Clue, power and bank items derive from it.
/// </summary>
[System.Serializable]
public abstract class EquipmentType
{
    /// <summary>
    /// One step of an item: what it costs and what owning it does.
    /// </summary>
    [System.Serializable]
    public class PurchaseLevel
    {
        public int Cost;
        public string Description;
    }

    /// <summary>
    /// Level 1 is the first purchase; every later entry is an upgrade.
    /// </summary>
    public PurchaseLevel[] PurchaseLevels = new PurchaseLevel[0];

    /// <summary>
    /// Levels bought so far; 0 means not purchased.
    /// </summary>
    public int UpgradeLevel;

    public abstract StoreFront Front { get; }

    public virtual HintType Hint { get { return HintType.NONE; } }
    public virtual PowerType Power { get { return PowerType.NONE; } }
    public virtual BankPurchaseType Bank { get { return BankPurchaseType.NONE; } }

    public int UpgradeCount { get { return PurchaseLevels.Length; } }
    public bool IsPurchased { get { return UpgradeLevel > 0; } }
    public bool HasUpgrade { get { return UpgradeLevel < UpgradeCount; } }

    /// <summary>
    /// Cost of the next level; 0 once every level is bought.
    /// </summary>
    public int PurchaseCost
    {
        get { return HasUpgrade ? PurchaseLevels[UpgradeLevel].Cost : 0; }
    }

    public bool IsAffordable
    {
        get { return PurchaseCost <= BankManager.MoneyBalance; }
    }

    /// <summary>
    /// What the owned level does; empty before the first purchase.
    /// </summary>
    public string CurDescription
    {
        get { return IsPurchased ? PurchaseLevels[UpgradeLevel - 1].Description : string.Empty; }
    }

    /// <summary>
    /// What the next level would do; the owned level's text once nothing is left to buy.
    /// </summary>
    public string NextDescription
    {
        get { return HasUpgrade ? PurchaseLevels[UpgradeLevel].Description : CurDescription; }
    }

    /// <summary>
    /// Whether the item sits in a slot of its front's inventory. Setting it equips the item
    /// (without pushing anything out) or takes it out.
    /// </summary>
    public bool Equipped
    {
        get {
            EquipmentInventory inv = StoreManager.GetInventory(Front);
            if (inv == null) {
                return false;
            }
            for (int i = 0; i < inv.SlotCount; ++i) {
                if (inv.GetSlot(i) == this) {
                    return true;
                }
            }
            return false;
        }
        set {
            EquipmentInventory inv = StoreManager.GetInventory(Front);
            if (value) {
                inv.Equip(this, false);
            } else {
                inv.Unequip(this);
            }
        }
    }

    /// <summary>
    /// First purchase: takes level 1 and announces the purchase at the level's cost.
    /// </summary>
    public void DoPurchase()
    {
        int cost = PurchaseCost;
        ++UpgradeLevel;
        new MessageStorePurchase(this, true, cost);
    }

    /// <summary>
    /// Buys the next level and announces it at that level's cost.
    /// </summary>
    public void DoUpgrade()
    {
        int cost = PurchaseCost;
        ++UpgradeLevel;
        new MessageStorePurchase(this, false, cost);
    }

    /// <summary>
    /// A copy sharing the purchase levels, so its UpgradeLevel can change without touching the
    /// store's own entry.
    /// </summary>
    public object ShallowClone()
    {
        return MemberwiseClone();
    }
}
