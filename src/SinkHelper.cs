using UnityEngine;

/// <summary>
/// Lets a sink animation move a plain transform (a text line, a bar) that is no interface element
/// itself: visibility comes from the given renderer, and it has no sounds and no callbacks of its
/// own.
/// </summary>
public class SinkHelper : Sinkable
{
    protected Transform mTarget;
    protected Renderer mRenderer;

    public SinkHelper(Transform target, Renderer rend)
    {
        mTarget = target;
        mRenderer = rend;
    }

    public virtual void OnTransitionInBegin(SinkAnimation sink) { }
    public virtual void OnTransitionInComplete(SinkAnimation sink) { }
    public virtual void OnTransitionOutBegin(SinkAnimation sink) { }
    public virtual void OnTransitionOutComplete(SinkAnimation sink) { }

    public bool isVisible
    {
        get { return mRenderer != null && mRenderer.isVisible; }
    }

    public Transform sinkTarget
    {
        get { return mTarget; }
    }

    public string InSoundName { get { return string.Empty; } }
    public string OutSoundName { get { return string.Empty; } }
    public float InSoundLeadTime { get { return 0f; } }
    public float OutSoundLeadTime { get { return 0f; } }
}
