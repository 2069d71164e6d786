using UnityEngine;

/// <summary>
/// A power and the level a flow's EquipmentOverride gives it.
/// </summary>
[System.Serializable]
public class PowerEquipSkeleton
{
    public PowerType Power;
    public int UpgradeLevel = 1;
}
