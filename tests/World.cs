using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are global, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine and saved-data folder for each test, and scene objects made as the engine
/// makes them.
/// </summary>
static class World
{
    static string sDataDir;

    /// <summary>
    /// Drops every object, and points the saved data at a new empty folder in place of the last
    /// test's.
    /// </summary>
    public static void Fresh()
    {
        if (sDataDir != null && Directory.Exists(sDataDir))
        {
            Directory.Delete(sDataDir, true);
        }
        sDataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", sDataDir);
        Engine.Reset();
        PhraseObject.ActivePhrase = null;
    }

    /// <summary>
    /// A component on a new active object: its Awake has run.
    /// </summary>
    public static T Make<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    /// <summary>
    /// A component on an inactive object: its fields can be set before gameObject.SetActive(true)
    /// runs its Awake, as the inspector's values are.
    /// </summary>
    public static T Asleep<T>() where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Runs frames of dt seconds for the given time.
    /// </summary>
    public static void Run(float seconds, float dt = 0.05f)
    {
        for (float t = 0f; t < seconds; t += dt)
        {
            Engine.Frame(dt);
        }
    }

    /// <summary>
    /// Power store items, one a power with two levels, plus the NONE entry the store lists.
    /// </summary>
    public static PowerManager Powers()
    {
        PowerManager pm = Asleep<PowerManager>();
        pm.PowerEquipment = new PowerEquipmentType[] {
            Power(PowerType.NONE), Power(PowerType.PART_OF_SPEECH, 10, 20), Power(PowerType.EXTRA_CLUE_POWER, 5, 15, 30)
        };
        pm.gameObject.SetActive(true);
        return pm;
    }

    public static PowerEquipmentType Power(PowerType pt, params int[] costs)
    {
        PowerEquipmentType p = new PowerEquipmentType();
        p.PowerT = pt;
        p.PurchaseLevels = new EquipmentType.PurchaseLevel[costs.Length];
        for (int i = 0; i < costs.Length; i++)
        {
            p.PurchaseLevels[i] = new EquipmentType.PurchaseLevel();
            p.PurchaseLevels[i].Cost = costs[i];
            p.PurchaseLevels[i].Description = "level " + (i + 1);
        }
        return p;
    }
}

/// <summary>
/// Records the messages it is registered for, by name ("PhraseSolved" for MessagePhraseSolved).
/// </summary>
public class Heard : MonoBehaviour
{
    public System.Collections.Generic.List<string> Names = new System.Collections.Generic.List<string>();

    public static Heard Listen(params Type[] messages)
    {
        Heard h = World.Make<Heard>();
        foreach (Type t in messages)
        {
            Messenger.Register(t, h.gameObject);
        }
        return h;
    }

    void Got(Message m) { Names.Add(m.functionName.Substring(1)); }
    void _PhraseSolved(MessagePhraseSolved m) { Got(m); }
    void _WordSolved(MessageWordSolved m) { Got(m); }
    void _RmtPurchaseRequest(MessageRmtPurchaseRequest m) { Got(m); }
    void _RmtPurchaseFailed(MessageRmtPurchaseFailed m) { Got(m); }
    void _RmtPurchaseComplete(MessageRmtPurchaseComplete m) { Got(m); }
    void _RmtNotReady(MessageRmtNotReady m) { Got(m); }
    void _StorePurchase(MessageStorePurchase m) { Got(m); }
}
