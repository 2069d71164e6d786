using UnityEngine;

/// <summary>
/// An arrow beside the story frame that turns the page when tapped: the next arrow goes forward,
/// the previous arrow back. It bounces now and then in its direction to invite a tap. A filled
/// arrow leads to more story, an empty one to a puzzle.
/// </summary>
public class StoryArrow : GestureReceiver
{
    public enum FillState {
        FILLED,
        EMPTY
    }

    public GameObject FilledArrow;          // shown for FILLED
    public GameObject EmptyArrow;           // shown for EMPTY
    public float BounceInterval = 3f;       // seconds between bounces
    public float BounceTime = 0.4f;
    public float BounceDistanceSh = 1.5f;

    protected StoryViewer mViewer;
    protected bool mIsNext;
    protected bool mEnabled;
    protected Vector3 mRestPos;
    protected float mBounceElapsed;

    /// <summary>
    /// Places the arrow in the middle of the viewer's strip on its side, pointing outwards.
    /// </summary>
    public void SetupArrow(StoryViewer viewer, bool isNext)
    {
        mViewer = viewer;
        mIsNext = isNext;
        Rect r = viewer.GetArrowRect(isNext);
        mRestPos = new Vector3(r.center.x, PlayAreaConstants.instance.MagnetDepth * 0.5f, r.center.y);
        transform.position = mRestPos;
        transform.localRotation = isNext ? Quaternion.identity : Quaternion.Euler(0f, 180f, 0f);
        FridgeFreezerInput.MakeInteractive(this, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
    }

    public void EnableArrow(FillState fill)
    {
        mEnabled = true;
        gameObject.SetActive(true);
        if (FilledArrow != null) FilledArrow.SetActive(fill == FillState.FILLED);
        if (EmptyArrow != null) EmptyArrow.SetActive(fill == FillState.EMPTY);
    }

    public void DisableArrow()
    {
        mEnabled = false;
        transform.position = mRestPos;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits a full interval before the next bounce.
    /// </summary>
    public void DelayBounce()
    {
        mBounceElapsed = 0f;
        transform.position = mRestPos;
    }

    public override void ReceiveTap(int fingerIndex, Vector2 fingerPos)
    {
        if (!mEnabled || mViewer == null) {
            return;
        }
        DelayBounce();
        if (mIsNext) {
            ChapterManager.instance.ToNextResource();
        } else {
            ChapterManager.instance.ToPrevStoryResource();
        }
    }

    void Update()
    {
        if (!mEnabled || mViewer == null) {
            return;
        }
        mBounceElapsed += Time.deltaTime;
        float t = mBounceElapsed - BounceInterval;
        if (t >= BounceTime) {
            mBounceElapsed = 0f;
            t = 0f;
        }
        float hop = 0f;
        if (t > 0f) {
            hop = Mathf.Sin(t / BounceTime * Mathf.PI) * PlayAreaConstants.ShToWorld(BounceDistanceSh);
        }
        float dir = mIsNext ? 1f : -1f;
        transform.position = mRestPos + new Vector3(hop * dir, 0f, 0f);
    }
}
