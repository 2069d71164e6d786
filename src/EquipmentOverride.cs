using System;
using System.Xml.Serialization;
using UnityEngine;


[Serializable]
public class EquipmentOverride
{
    /// <summary>
    /// OVERRIDE_NONE keeps the player's own equipment; the other values replace clues, powers or both.
    /// </summary>
    public enum Usage {
        OVERRIDE_NONE, OVERRIDE_CLUE, OVERRIDE_POWER, OVERRIDE_ALL
    }

    public Usage Use;
    public ClueEquipSkeleton[] ClueOverrides;
    public PowerEquipSkeleton[] PowerOverrides;
}
