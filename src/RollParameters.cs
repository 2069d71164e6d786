/*
 * Timing settings for one paper roll: separate delays and durations for the inside roll, outside
 * roll and move, plus easing and direction. It maps elapsed time to 0 to 1 progress values and
 * reports total durations. Times can be scaled together, and the whole set can be copied member by
 * member.
 */
using UnityEngine;

/* Helper class that has all the parameters for the rolls.
 */
[System.Serializable]
public class RollParameters {
	public float InsideRollDelay;
	public float InsideRollTime;
	
	public float OutsideRollDelay;
	public float OutsideRollTime;
	public iTween.EaseType OutsideRollEase;
	
	public float MoveDelay;
	public float MoveTime;
	public iTween.EaseType MoveEase;
	
	public RollDirection Dir;
	
	/// <summary>
	/// Ends when the later of the two rolls finishes; the move is counted only in MoveFullTime.
	/// </summary>
	public float TotalTime {
		get { return Mathf.Max(this.InsideRollDelay + this.InsideRollTime,
			   this.OutsideRollDelay + this.OutsideRollTime); }
	}
	
	/// <summary>
	/// Progress from 0 to 1 after the delay; delay 0.5, time 2 and t 1.5 give 0.5.
	/// </summary>
	public float sInside(float t) {
		t -= (this.InsideRollDelay);
		return Mathf.Clamp01(t / this.InsideRollTime);
	}
	
	public float sOutside(float t) {
		t -= (this.OutsideRollDelay);
		
		float s = Mathf.Clamp01(t / this.OutsideRollTime);
		// Only easeOutQuad is applied; any other ease type leaves the progress linear.
		if (this.OutsideRollEase == iTween.EaseType.easeOutQuad) {
			s = SinkAnimation.EaseOutQuad(s, 0.0f, 1.0f);
		}
		
		return s;
	}
	
	public float MoveFullTime {
		get { return Mathf.Max(this.TotalTime,
									this.MoveDelay + this.MoveTime); }
	}
	
	public RollParameters CreateCopy() {
		// Shallow copy, so MultiplyTimes on the copy leaves this instance's numbers untouched.
		return this.MemberwiseClone() as RollParameters;
	}
	
	/// <summary>
	/// Scales every delay and duration by the same factor; ease types and direction are unchanged.
	/// </summary>
	public void MultiplyTimes(float coeff) {
		this.InsideRollDelay *= coeff;
		this.InsideRollTime *= coeff;
		this.OutsideRollDelay *= coeff;
		this.OutsideRollTime *= coeff;
		this.MoveDelay *= coeff;
		this.MoveTime *= coeff;
	}
	
}
