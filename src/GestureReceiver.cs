/*
 * Base for objects that take touch gestures. Every handler is a virtual no-op, and the three bool
 * handlers (finger down, drag begin, pinch begin) return false unless a subclass overrides them.
 * It also stores a previous gesture layer for callers to read and write. When the object is
 * destroyed while still registered as an input override, it reports an error with a stack trace,
 * logs any child text, and removes the override.
 */
using UnityEngine;
using System.Diagnostics;

public class GestureReceiver : MonoBehaviour
{
	/// <summary>
	/// Only read and written through PrevGestureLayer; this class itself never uses the value.
	/// </summary>
	protected int mPreviousGestureLayer;

	public virtual void ReceiveTap( int fingerIndex, Vector2 fingerPos ) {}
	public virtual void ReceiveDoubleTap( int fingerIndex, Vector2 fingerPos ) {}
	public virtual bool ReceiveFingerDown( int fingerIndex, Vector2 fingerPos ) { return false; }
	public virtual void ReceiveFingerUp( int fingerIndex, Vector2 fingerPos, float timeHeldDown ) {}
	public virtual void ReceiveSwipe( int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity ) {}
	public virtual bool ReceiveDragBegin( int fingerIndex, Vector2 fingerPos, Vector2 startPos ) { return false; }
	public virtual void ReceiveDragEnd( int fingerIndex, Vector2 fingerPos ) {}
	public virtual void ReceiveDragMove( int fingerIndex, Vector2 fingerPos, Vector2 delta ) {}
	public virtual bool ReceivePinchBegin( Vector2 fingerPos1, Vector2 fingerPos2 ) { return false; }
	public virtual void ReceivePinchMove( Vector2 fingerPos1, Vector2 fingerPos2, float delta ) {}
	public virtual void ReceivePinchEnd( Vector2 fingerPos1, Vector2 fingerPos2, float overallDelta ) {}

    public int PrevGestureLayer { get { return mPreviousGestureLayer; } set { mPreviousGestureLayer = value; } }


    /// <summary>
    /// Subclasses that override this must call the base version, or the override check below is
    /// skipped.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if( FridgeFreezerInput.IsOverride( this ) )
        {
            // The trace is captured at destruction time, so the error text shows the call path
            // that destroyed the object.
            StackTrace stack = new StackTrace();
            string errorString = "Override item " + gameObject.name + " destroyed while override\n\n";
			errorString += stack.ToString();

			ErrorDialog.instance.ErrorString = errorString;

            TextMesh text = GetComponentInChildren<TextMesh>();
            if( text != null )
			{
	            UnityEngine.Debug.Log( "Override destroyed with text = " + text.text );
			}

            FridgeFreezerInput.RemoveOverride( this );
        }
    }
}
