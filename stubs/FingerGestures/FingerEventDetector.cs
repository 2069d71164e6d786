// Stand-in for FingerGestures' FingerEventDetector (asset-store touch-gesture package), written
// from its callers in src/.

using UnityEngine;

/// <summary>
/// A component that reports single fingers going down or up while it is enabled.
/// </summary>
public abstract class FingerEventDetector : MonoBehaviour
{
    protected void OnEnable()
    {
        FingerGestures.Register(this);
    }

    protected void OnDisable()
    {
        FingerGestures.Unregister(this);
    }

    protected void Update()
    {
        FingerGestures.ProcessInput();
    }

    internal virtual void FingerWentDown(FingerGestures.Finger finger) { }
    internal virtual void FingerWentUp(FingerGestures.Finger finger, float time) { }
}
