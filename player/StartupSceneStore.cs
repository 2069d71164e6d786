using UnityEngine;

/// <summary>
/// Scene 0, the economy: HeartManager, CluePowerManager, BankManager, PowerManager, HintFactory, StoreManager and the store's prefabs and equipment.
/// </summary>
public static partial class StartupScene
{
    static void BuildStore()
    {
    }
}
