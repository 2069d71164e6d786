// Stand-in for FingerGestures' Gesture (asset-store touch-gesture package), written from its
// callers in src/.

using UnityEngine;

/// <summary>
/// What every gesture carries: its fingers, where they are (averaged) and where they started.
/// </summary>
public class Gesture
{
    public FingerGestures.FingerList Fingers;
    public Vector2 Position;
    public Vector2 StartPosition;
}
