using UnityEngine;

// 3D Cubic Bezier B-Spline
public class CubicBSpline3
{
	/// <summary>
	/// Fields are cleared first so the parameterless state is always empty.
	/// </summary>
	public CubicBSpline3()
	{
		mNumControlPoints = 0;
		mControlPoints = null;
	}
	
	public CubicBSpline3(int numControlPoints)
	{
		mNumControlPoints = 0;
		mControlPoints = null;
		// Reset allocates the array only for a positive count.
		Reset(numControlPoints);
	}
	
	public int GetNumControlPoints()
	{
		return mNumControlPoints;
	}
	
	public void SetControlPoint(int i, Vector3 point)
	{
		mControlPoints[i] = point;
	}
	
	public Vector3 GetControlPoint(int i)
	{
		return mControlPoints[i];
	}
	
	public Vector3[] GetControlPoints()
	{
		// Returns the internal array itself, so edits through it change this spline.
		return mControlPoints;
	}
	
	public void CopyControlPoints(CubicBSpline2 spline)
	{
		// Reset allocates a fresh array sized to the source, so storage is never shared.
		Reset(spline.GetNumControlPoints());
		for(int i = 0; i < mNumControlPoints; i++)
		{
			mControlPoints[i] = spline.mControlPoints[i];
		}
	}
	
	public void CopyControlPoints(CubicBSpline3 spline)
	{
		// Reset allocates a fresh array sized to the source, so storage is never shared.
		Reset(spline.GetNumControlPoints());
		for(int i = 0; i < mNumControlPoints; i++)
		{
			mControlPoints[i] = spline.mControlPoints[i];
		}
	}
	
	public Vector3 GetPosition(float time)
	{
		// Handle special cases
		if(mNumControlPoints == 1)
		{
			return mControlPoints[0];
		}
	
		// Two points have no interior pieces, so the result is a straight blend between them.
		if(mNumControlPoints == 2)
		{
			return Interp2(time, mControlPoints[0], mControlPoints[1]);
		}
		
		int curveIndex = 0;
		float interpolant = 0;
		// curveIndex picks the Bezier piece and interpolant is the position within it.
		GetCurveIndex(time, out curveIndex, out interpolant);
		
		Vector3 p0, p1, p2, p3;
		ObtainBezierControlPoints(curveIndex, out p0, out p1, out p2, out p3);
		float oneMinusInterpolant = 1 - interpolant;
		// Cubic Bernstein weights, which always sum to 1; at interpolant 0.5 they are 1/8, 3/8,
		// 3/8, 1/8.
		Vector3 v0 = p0 * oneMinusInterpolant * oneMinusInterpolant * oneMinusInterpolant;
		Vector3 v1 = p1 * oneMinusInterpolant * oneMinusInterpolant * interpolant * 3;
		Vector3 v2 = p2 * oneMinusInterpolant * interpolant * interpolant * 3;
		Vector3 v3 = p3 * interpolant * interpolant * interpolant;	
		return v0 + v1 + v2 + v3;
	}	
	
	public Vector3 GetClosedPosition(float time)
	{
		int curveIndex = 0;
		float interpolant = 0;
		// Expects a spline produced by MakeClosed, whose last three points repeat the first three.
		GetClosedCurveIndex(time, out curveIndex, out interpolant);
		
		Vector3 p0, p1, p2, p3;
		ObtainBezierControlPoints(curveIndex, out p0, out p1, out p2, out p3);
		float oneMinusInterpolant = 1 - interpolant;
		Vector3 v0 = p0 * oneMinusInterpolant * oneMinusInterpolant * oneMinusInterpolant;
		Vector3 v1 = p1 * oneMinusInterpolant * oneMinusInterpolant * interpolant * 3;
		Vector3 v2 = p2 * oneMinusInterpolant * interpolant * interpolant * 3;
		Vector3 v3 = p3 * interpolant * interpolant * interpolant;	
		return v0 + v1 + v2 + v3;
	}	
	
	// Either makes a blank spline with no control points
	// or one with initialized values of 0 (mNumControlPoints > 0)
	public void Reset(int numControlPoints)
	{
		// No control points
		if(numControlPoints <= 0)
		{
			// A non-positive count sets the count to 0 but leaves any earlier array in place.
			mNumControlPoints = 0;
		}
		else
		{
			mNumControlPoints = numControlPoints;
			mControlPoints = new Vector3[numControlPoints];
		}
	}
	
	public bool MakeClosed(CubicBSpline3 spline)
	{
		if(mControlPoints == null || mNumControlPoints < 3)
		{
			return false;
		}
		
		// Three extra slots hold copies of points 0, 1 and 2, so a 4-point spline becomes 7
		// points.
		spline.Reset(mNumControlPoints+3);
		for(int i = 0; i < mControlPoints.Length; i++)
		{
			spline.mControlPoints[i] = mControlPoints[i];
		}
		// Just create new control points from the existing
		// ones we have
		spline.mControlPoints[mNumControlPoints]   = mControlPoints[0];
		spline.mControlPoints[mNumControlPoints+1] = mControlPoints[1];
		spline.mControlPoints[mNumControlPoints+2] = mControlPoints[2];
		
		return true;
	}
	
	// Actual interpolation
	public Vector3 Interp2(float t, Vector3 v0, Vector3 v1)
	{
		return Vector3.Lerp(v0, v1, t);
	}

	// t is a point from 0=first control point and points[numPoints-1] =
	// the last control point
	// Returns the curve index and the `t' value for that curve.
	public void GetCurveIndex(float t, out int curveIndex, out float interpolant)
	{
		// The range is split into mNumControlPoints - 1 pieces.
		MathUtils.IndexAndFrac(t, mNumControlPoints - 1, out curveIndex, out interpolant);

		if(curveIndex < (mNumControlPoints-1))
		{
			// Because of the way curve control points are obtained,
			// we need to ensure that we're picking the starting point
			// to be a 'true' point rather than the virtual one.
			curveIndex = curveIndex + 1;
		}
	}
	
	public void GetClosedCurveIndex(float t, out int curveIndex, out float interpolant)
	{
		// Only the original points start pieces; the three wrapped copies serve as neighbours.
		MathUtils.IndexAndFrac(t, mNumControlPoints - 3, out curveIndex, out interpolant);

		if(curveIndex < (mNumControlPoints-3))
		{
			// Because of the way curve control points are obtained,
			// we need to ensure that we're picking the starting point
			// to be a 'true' point rather than the virtual one.
			curveIndex = curveIndex + 2;
		}
	}	
	
	/// <summary>
	/// Turns B-spline points around curveIndex into the four Bezier points of one piece.
	/// </summary>
	public void ObtainBezierControlPoints(int curveIndex,
		out Vector3 si_minus1, out Vector3 bi_minus1,
		out Vector3 bi, out Vector3 si)
	{
		float oneSixth	= 1.0f / 6.0f;
		float twoThirds	= 2.0f / 3.0f;
		float oneThird	= 1.0f / 3.0f;
	
		// We need si_minus1 iff we are at the first control point
		if(curveIndex == 1)
		{
			// The first piece starts exactly on point 0, so an open curve begins at its first
			// point.
			si_minus1 = mControlPoints[0];
			bi_minus1 = si_minus1;
		}
		else
		{
			// Junction weights are 1/6, 2/3, 1/6 per component; for x values 0, 6, 12 this gives
			// 6.
			si_minus1	= oneSixth * mControlPoints[curveIndex-2] + twoThirds * mControlPoints[curveIndex-1] + oneSixth * mControlPoints[curveIndex+0];
			// Thirds split the segment from curveIndex-1 to curveIndex; for x values 6 and 12 they
			// give 8 and 10.
			bi_minus1	= twoThirds * mControlPoints[curveIndex-1] + oneThird * mControlPoints[curveIndex+0];
		}

		if(curveIndex == (mNumControlPoints-1))
		{
			// The last piece ends exactly on the final point.
			bi		= mControlPoints[mNumControlPoints-1];
			si		= bi;
		}
		else
		{
			bi		= oneThird   * mControlPoints[curveIndex-1] + twoThirds * mControlPoints[curveIndex];
			si		= oneSixth * mControlPoints[curveIndex-1] + twoThirds * mControlPoints[curveIndex] + oneSixth * mControlPoints[curveIndex+1];
		}
	}
	
	public int mNumControlPoints;
	public Vector3[] mControlPoints;
}
