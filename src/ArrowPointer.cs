/*
 * Makes an arrow bounce back and forth, without end, along the direction it points each time it is
 * enabled. The direction is either set by hand or inferred from the object's local Y rotation.
 * When a MagnetMaker instance exists, the shared tutorial timing and distance replace this
 * component's own values.
 */
using UnityEngine;

public class ArrowPointer : MonoBehaviour
{
	public float BounceInterval = 0.5f;
	public float BounceDistance = 0.9f;

	public PointerDirection Direction = PointerDirection.DEFAULT;

	void OnEnable()
	{
		var trueDirection = Direction;
		// DEFAULT is resolved from the rotation, so a rotated arrow prefab needs no direction set
		// by hand.
		if ( Direction == PointerDirection.DEFAULT )
		{
			// figure out automatically
			trueDirection = GatherPointerDirection();
		}

		var duration = BounceInterval;
		var distance = BounceDistance;
		if ( MagnetMaker.instance != null )
		{
			duration = MagnetMaker.Tutorial.ArrowBounceInterval;
			distance = MagnetMaker.Tutorial.ArrowBounceDistance;
		}

		var amt = Vector3.zero;
		// Only LEFT, RIGHT and UP are named, so DOWN and any other value move toward negative z.
		switch (trueDirection) {
		case PointerDirection.LEFT:
			amt.x -= distance;
			break;
		case PointerDirection.RIGHT:
			amt.x += distance;
			break;
		case PointerDirection.UP:
			amt.z += distance;
			break;
		default:
			amt.z -= distance;
			break;
		}

		Debug.Log( amt );
		// MoveAdd with a looping ease animates from the start position out by the offset, then
		// restarts from the start.
		iTween.MoveAdd(gameObject, iTween.Hash(
			"amount", amt,
			"time", duration,
			"easetype", iTween.EaseType.easeOutQuad,
			"looptype", iTween.LoopType.loop
			));
	}

	PointerDirection GatherPointerDirection()
	{
		// For example, a yRot of 179.4 is within 1 degree of 180, so it returns RIGHT. A yRot of 0
		// or 45 matches none of the checks and gives LEFT.
		var yRot = transform.localRotation.eulerAngles.y;

		if ( CloseToValue(yRot, 90f) )
			return (PointerDirection.UP);

		if ( CloseToValue( yRot, 180f) )
			return (PointerDirection.RIGHT);

		if ( CloseToValue( yRot, 270f) )
			return (PointerDirection.DOWN);

		// otherwise left
		return (PointerDirection.LEFT);
	}

	/// <summary>
	/// True when the angle is less than 1 degree from the target, or from the target minus 360.
	/// </summary>
	bool CloseToValue(float angle, float target )
	{
		// check simple case
		if ( Mathf.Abs(angle - target) < 1f )
			return (true);

		// check wraparound
		var wrapTarget = target - 360f;
		if ( Mathf.Abs(angle - wrapTarget) < 1f )
			return (true);

		return (false);
	}
}
