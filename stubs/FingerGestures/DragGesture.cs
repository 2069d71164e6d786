// Stand-in for FingerGestures' DragGesture (asset-store touch-gesture package), written from its
// callers in src/.

using UnityEngine;

/// <summary>
/// A drag step: its phase and the movement since the previous step, in pixels.
/// </summary>
public class DragGesture : Gesture
{
    public ContinuousGesturePhase Phase;
    public Vector2 DeltaMove;
}
