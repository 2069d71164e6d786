using System.IO;
using UnityEngine;

/// <summary>
/// Scene 0, built in code: the objects that carry the game's singletons with their inspector
/// values and prefabs, as the engine would load them. Art is blank: no textures, materials or
/// sounds beyond what the Resources folder holds.
/// </summary>
public static partial class StartupScene
{
    /// <summary>
    /// Builds scene 0. Every object is made inactive and wired first, then activated in the order
    /// that the singletons' Awakes need, as the engine gives every Awake a fully set scene.
    /// </summary>
    public static void Build()
    {
        Engine.LevelCount = 1;
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
    }

    /// <summary>
    /// The host's part of Application.LoadLevel: scene 0 is the only scene, and what it needs
    /// again after a load was kept with DontDestroyOnLoad.
    /// </summary>
    public static void Load(int level)
    {
    }

    /// <summary>
    /// The presentations and freezer list showing, for the screen print.
    /// </summary>
    public static void Describe(TextWriter screen)
    {
    }
}
