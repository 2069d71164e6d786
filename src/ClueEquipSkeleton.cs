using UnityEngine;

/// <summary>
/// A clue and the level a flow's EquipmentOverride gives it.
/// </summary>
[System.Serializable]
public class ClueEquipSkeleton
{
    public HintType Hint;
    public int UpgradeLevel = 1;
}
