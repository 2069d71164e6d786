using UnityEngine;

/// <summary>
/// A SinkHelper that keeps its target's resting position and its sink, and switches the target
/// on as it starts to come in and off once it has gone out; with RecursiveActivation every child
/// is switched too.
/// </summary>
public class SinkHelper_Activation : SinkHelper
{
    /// <summary>
    /// When set, activation and deactivation reach every child of the target, not only the
    /// target itself.
    /// </summary>
    public bool RecursiveActivation;

    protected Vector3 mInterfacePos;
    protected StandardFridgeSink mAnimation;

    public SinkHelper_Activation(Transform target, Renderer rend, Vector3 interfacePos, StandardFridgeSink anim)
        : base(target, rend)
    {
        mInterfacePos = interfacePos;
        mAnimation = anim;
    }

    /// <summary>
    /// Local position the target rests at once it has come in.
    /// </summary>
    public Vector3 InterfacePos
    {
        get { return mInterfacePos; }
    }

    public StandardFridgeSink SAnimation
    {
        get { return mAnimation; }
    }

    public override void OnTransitionInBegin(SinkAnimation sink)
    {
        SetActive(true);
    }

    public override void OnTransitionOutComplete(SinkAnimation sink)
    {
        SetActive(false);
    }

    protected void SetActive(bool active)
    {
        if (RecursiveActivation)
        {
            GameObjectUtils.SetActiveRecursively(mTarget.gameObject, active);
        }
        else
        {
            mTarget.gameObject.SetActive(active);
        }
    }
}
