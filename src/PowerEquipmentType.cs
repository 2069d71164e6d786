using UnityEngine;

/// <summary>
/// A power sold in the power store.
/// </summary>
[System.Serializable]
public class PowerEquipmentType : EquipmentType
{
    public PowerType PowerT;

    public override StoreFront Front { get { return StoreFront.POWERS; } }
    public override PowerType Power { get { return PowerT; } }
}
