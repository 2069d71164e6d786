/*
 * Proxy that passes every gesture callback to RedirectTarget and every finger-hold callback to
 * Holdable, so a collider on one object can drive behaviour on another. Each gesture method does
 * nothing when RedirectTarget is unset or destroyed, and each hold method does nothing when
 * Holdable is null. In both cases the methods that return bool answer false. Results from the
 * targets are passed back unchanged.
 */
using UnityEngine;

public class RedirectGestureReceiver : GestureReceiver, FingerHoldable
{
	public GestureReceiver RedirectTarget;
	public FingerHoldable Holdable;
	
	/// <summary>
	/// Passes Holdable's answer through, or returns false when there is no Holdable.
	/// </summary>
	public bool BeginHold(FingerHoldNotifier notifier)
	{
		if (Holdable != null)
		{
			return Holdable.BeginHold(notifier);
		}
		
		return false;
	}
	
	public void EndHold(FingerHoldNotifier notifier, bool fingerDown)
	{
		if (Holdable != null)
		{
			Holdable.EndHold(notifier, fingerDown);
		}
	}
	
	public bool Tap(FingerHoldNotifier notifier)
	{
		if (Holdable != null)
		{
			return Holdable.Tap(notifier);
		}
		
		return false;
	}
	
	public bool IsTapped()
	{
		if (Holdable != null)
		{
			return Holdable.IsTapped();
		}
		
		return false;
	}
	
	/// <summary>
	/// Reports the target's collider, not this object's, and needs RedirectTarget to be set, since
	/// there is no fallback.
	/// </summary>
	public Collider _Collider
	{
		get { return RedirectTarget.collider; }
	}

	public override void ReceiveTap(int fingerIndex, Vector2 fingerPos)
	{
		// Unity's bool conversion is false both for a missing target and for a destroyed one.
		if (RedirectTarget)
		{
			RedirectTarget.ReceiveTap(fingerIndex, fingerPos);
		}
	}
	
	public override void ReceiveDoubleTap(int fingerIndex, Vector2 fingerPos)
	{
		if (RedirectTarget)
		{
			RedirectTarget.ReceiveDoubleTap(fingerIndex, fingerPos);
		}
	}
	
	public override bool ReceiveFingerDown(int fingerIndex, Vector2 fingerPos)
	{
		if (RedirectTarget)
		{
			// The target's result is reported to the caller.
			return RedirectTarget.ReceiveFingerDown(fingerIndex, fingerPos);
		}
		
		return false;
	}
	
	public override void ReceiveFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		if (RedirectTarget)
		{
			RedirectTarget.ReceiveFingerUp(fingerIndex, fingerPos, timeHeldDown);
		}
	}
	
	public override void ReceiveSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction,
	                                  float velocity)
	{
		if (RedirectTarget)
		{
			RedirectTarget.ReceiveSwipe(fingerIndex, startPos, direction, velocity);
		}
	}
	
	public override bool ReceiveDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		if (RedirectTarget)
		{
			return RedirectTarget.ReceiveDragBegin(fingerIndex, fingerPos, startPos);
		}
		
		return false;
	}
	
	public override void ReceiveDragEnd(int fingerIndex, Vector2 fingerPos)
	{
		if (RedirectTarget)
		{
			RedirectTarget.ReceiveDragEnd(fingerIndex, fingerPos);
		}
	}
	
	public override void ReceiveDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (RedirectTarget)
		{
			RedirectTarget.ReceiveDragMove(fingerIndex, fingerPos, delta);
		}
	}
	
	/// <summary>
	/// Pinch callbacks carry no finger index, so only the two positions are forwarded.
	/// </summary>
	public override bool ReceivePinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		if (RedirectTarget)
		{
			return RedirectTarget.ReceivePinchBegin(fingerPos1, fingerPos2);
		}
		
		return false;
	}
	
	public override void ReceivePinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{
		if (RedirectTarget)
		{
			RedirectTarget.ReceivePinchMove(fingerPos1, fingerPos2, delta);
		}
	}
	
	public override void ReceivePinchEnd(Vector2 fingerPos1, Vector2 fingerPos2, float overallDelta)
	{
		if (RedirectTarget)
		{
			RedirectTarget.ReceivePinchEnd(fingerPos1, fingerPos2, overallDelta);
		}
	}
}
