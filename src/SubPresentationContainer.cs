using UnityEngine;

/// <summary>
/// A container that several root presentations may share (the prompt box). When the hint listener
/// swaps two presentations that both hold it, it is marked held, so it stays where it is instead
/// of leaving with the old presentation; the hold is cleared as the new presentation brings it
/// in. It is not destroyed with a presentation that holds it.
/// </summary>
public class SubPresentationContainer : HintPresentationContainer
{
    protected bool mOnHold;

    public bool isOnHold
    {
        get { return mOnHold; }
    }

    public void MarkHeld()
    {
        mOnHold = true;
    }

    public void ClearHold()
    {
        mOnHold = false;
    }

    /// <summary>
    /// Shared with other presentations, so destroying one of them leaves it in place.
    /// </summary>
    public override void DestroyElement()
    {
    }

    protected virtual void Update()
    {
    }
}
