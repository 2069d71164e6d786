using UnityEngine;

/// <summary>
/// Ties a magnet mesh to what sits on it. Behavior is the drawn magnet (ColoredMagnet or
/// ColoredBox) on this object, contents is the text or image placed on it, and Geometry is what
/// callers size against: the magnet itself, or an item that wraps it and takes its place.
///
/// Also see:
/// MagnetMaker, which builds magnets with their controller
/// MagnetTextContents and MagnetImageContents for the contents
/// </summary>
public class MagnetController : MonoBehaviour
{
    public MagnetBehavior Behavior;
    public MagnetGeometry Geometry;
    private MagnetContents mContents;

    void Awake()
    {
        // A magnet placed in the scene or built from a prefab finds its own mesh; one built by
        // MagnetMaker already has these set.
        if (Behavior == null)
        {
            Behavior = GetComponent<MagnetBehavior>();
        }
        if (Geometry == null)
        {
            Geometry = Behavior as MagnetGeometry;
        }
    }

    /// <summary>
    /// What sits on the magnet. Assigning contents makes this magnet their parent, so text that
    /// swaps itself for scrolling text (and back) keeps its magnet.
    /// </summary>
    public MagnetContents contents {
        get {
            return mContents;
        }
        set {
            mContents = value;
            if (value != null)
            {
                value.SetParent(this);
            }
        }
    }

    /// <summary>
    /// The contents as text, or null when the magnet shows something else.
    /// </summary>
    public MagnetTextContents textContents {
        get {
            return contents as MagnetTextContents;
        }
    }

    public float magnetWidth { get { return Geometry.magnetWidth; } }
    public float magnetHeight { get { return Geometry.magnetHeight; } }
    public float magnetDepth { get { return Geometry.magnetDepth; } }
    public Vector3 magnetSize { get { return Geometry.magnetSize; } }

    /// <summary>
    /// The transition state of the item wrapping this magnet. A bare magnet never transitions.
    /// </summary>
    public TransitionState transitState {
        get {
            InterfaceElement element = Geometry as InterfaceElement;
            if (element == null)
            {
                return TransitionState.IDLE;
            }
            return element.transitState;
        }
    }

    public bool inTransition { get { return transitState != TransitionState.IDLE; } }

    /// <summary>
    /// Called by the contents whenever they are attached or changed, so they take on the magnet's
    /// gray state.
    /// </summary>
    public void OnContentsAssigned()
    {
        if (contents != null && Behavior != null)
        {
            contents.GrayedOut = Behavior.GrayedOut;
        }
    }
}
