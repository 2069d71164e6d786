using UnityEngine;

/// <summary>
/// Base component of every magnet in the scene. MagnetBehavior builds on it with the magnet's
/// size and colour.
/// </summary>
public abstract class Magnet : MonoBehaviour {
}
