// Stand-in for FingerGestures' FingerEvent (asset-store touch-gesture package), written from its
// callers in src/.

using UnityEngine;

/// <summary>
/// What every finger event carries: the finger and where it is.
/// </summary>
public class FingerEvent
{
    public FingerGestures.Finger Finger;
    public Vector2 Position;
}
