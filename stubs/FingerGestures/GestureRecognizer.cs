// Stand-in for FingerGestures' GestureRecognizer (asset-store touch-gesture package), written
// from its callers in src/.

using UnityEngine;

/// <summary>
/// A component that turns the fingers' touches into one kind of gesture while it is enabled.
/// RequiredFingerCount is how many fingers the gesture takes.
/// </summary>
public abstract class GestureRecognizer : MonoBehaviour
{
    public int RequiredFingerCount = 1;

    /// <summary>
    /// Drags and pinches end when a finger lifts, after the finger-up events; taps and swipes are
    /// told of the lift before them.
    /// </summary>
    internal virtual bool Continuous { get { return false; } }

    protected void OnEnable()
    {
        FingerGestures.Register(this);
    }

    protected void OnDisable()
    {
        FingerGestures.Unregister(this);
        ResetGesture();
    }

    protected void Update()
    {
        FingerGestures.ProcessInput();
    }

    internal abstract void FingerWentDown(FingerGestures.Finger finger, float time);
    internal abstract void FingerMoved(FingerGestures.Finger finger, float time);
    internal abstract void FingerWentUp(FingerGestures.Finger finger, float time);
    protected abstract void ResetGesture();
}
