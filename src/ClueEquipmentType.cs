using UnityEngine;

/// <summary>
/// A clue type sold in the clue store.
/// </summary>
[System.Serializable]
public class ClueEquipmentType : EquipmentType
{
    public HintType ClueT;

    public override StoreFront Front { get { return StoreFront.CLUES; } }
    public override HintType Hint { get { return ClueT; } }

    /// <summary>
    /// Position of this clue type in the clue store's AvailabilityOrder (-1 if absent); the
    /// ordered clue sort uses it.
    /// </summary>
    public int AvailabilityIndex
    {
        get { return System.Array.IndexOf(HintFactory.instance.AvailabilityOrder, ClueT); }
    }
}
