using UnityEngine;

/// <summary>
/// Scene 0, the fridge: MagnetMaker with its text prefabs, magnets and fridge hint prefabs, FridgeHintInput, FridgeHintListener, FridgePhraseInput.
/// </summary>
public static partial class StartupScene
{
    static void BuildFridge()
    {
    }
}
