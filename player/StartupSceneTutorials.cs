using UnityEngine;

/// <summary>
/// Scene 0, the flows' tutorial prefabs and the flows' own inspector values.
/// </summary>
public static partial class StartupScene
{
    static void BuildTutorials()
    {
    }
}
