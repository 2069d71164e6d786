/*
 * Plays a short punch animation on a tapped object. The response type chooses the animation, and
 * the tuning values always come from the shared FridgeFreezerInput.TapParams. The one-argument
 * overload also takes the type from those parameters, while the other overload lets the caller
 * pick the type.
 */
using System;
using UnityEngine;

[Serializable]
public class TapResponseParameters
{
	public TapResponse.ResponseType Response;
	public float ResponseDuration;
	public float BounceHeight; // only used for BOUNCE
	public float SlideHeight;  // only used for SLIDE
	public float ScaleFactor;  // only used for SCALE
	public float WiggleRotationDegrees; // only used for WIGGLE
	/// <summary>
	/// Set to 60 by default; the other fields default to zero.
	/// </summary>
	public float TapDistanceCheckPx = 60f;
}

public class TapResponse
{
	public enum ResponseType
	{
		NONE,
		BOUNCE,
		SLIDE,
		SCALE,
		WIGGLE,
		WIGGLE_SCALE
	}

	public static void ApplyTapResponse(GameObject target)
	{
		ApplyTapResponse(target, FridgeFreezerInput.TapParams.Response);
	}

	public static void ApplyTapResponse(GameObject target, ResponseType r)
	{
		switch (r)
		{
			case ResponseType.BOUNCE:
				BounceTapResponse(target, FridgeFreezerInput.TapParams);
				break;
		
			case ResponseType.SLIDE:
				SlideTapResponse(target, FridgeFreezerInput.TapParams);
				break;

			case ResponseType.SCALE:
				ScaleTapResponse(target, FridgeFreezerInput.TapParams);
				break;

			case ResponseType.WIGGLE:
				WiggleTapResponse(target, FridgeFreezerInput.TapParams);
				break;

			case ResponseType.WIGGLE_SCALE:
				WiggleScaleTapResponse(target, FridgeFreezerInput.TapParams);
				break;

			// NONE, and any value with no case, leave the object untouched.
			default:
				break;
		}

	}

	public static void BounceTapResponse(GameObject target, TapResponseParameters p)
	{
		// A punch moves the object away and back to where it started over the duration.
		iTween.PunchPosition(target, iTween.Hash(
			"y", p.BounceHeight,
			"time", p.ResponseDuration
			));
	}

	public static void SlideTapResponse(GameObject target, TapResponseParameters p)
	{
		iTween.PunchPosition(target, iTween.Hash(
			"z", p.SlideHeight,
			"time", p.ResponseDuration
			));
	}
	
	public static void ScaleTapResponse(GameObject target, TapResponseParameters p)
	{
		var sf = p.ScaleFactor;
		iTween.PunchScale( target, iTween.Hash(
			"amount", new Vector3(sf, sf, sf),
			"time", p.ResponseDuration
			));
	}

	public static void WiggleTapResponse(GameObject target, TapResponseParameters p)
	{
		// The sign of the rotation is picked at random on each tap, so repeated taps wiggle in
		// either direction.
		iTween.PunchRotation(target, iTween.Hash(
			"y", (MathUtils.RandBool ? p.WiggleRotationDegrees : -p.WiggleRotationDegrees),
			"time", p.ResponseDuration			
			));
	}

	public static void WiggleScaleTapResponse(GameObject target, TapResponseParameters p)
	{
		iTween.PunchRotation(target, iTween.Hash(
			"y", (MathUtils.RandBool ? p.WiggleRotationDegrees : -p.WiggleRotationDegrees),
			"time", p.ResponseDuration			
			));

		var sf = p.ScaleFactor;
		// The scale punch covers only x and z, so, unlike ScaleTapResponse, y is left alone.
		iTween.PunchScale( target, iTween.Hash(
			"x", sf,
			"z", sf,
			"time", p.ResponseDuration
			));
	}
}
