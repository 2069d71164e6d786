using UnityEngine;

/// <summary>
/// Scene 0, the freezer: FridgeFreezerInput with its recognizers, FreezerInputHandler with its springs and bodies, the freezer orders and lists, MagnetMaker.Freezer's prefabs.
/// </summary>
public static partial class StartupScene
{
    static void BuildFreezer()
    {
    }
}
