using UnityEngine;

/// <summary>
/// An item sold in the bank store (store expansions and money perks).
/// </summary>
[System.Serializable]
public class BankEquipmentType : EquipmentType
{
    public BankPurchaseType BankT;

    public override StoreFront Front { get { return StoreFront.BANK; } }
    public override BankPurchaseType Bank { get { return BankT; } }
}
