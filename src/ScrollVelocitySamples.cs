/*
 * Keeps a short rolling window of scroll velocity samples and reports the latest one or a
 * time-weighted average.
 */
using System.Collections.Generic;
using UnityEngine;

public class VelocitySample {
	public float Vel;
	public float Time;
	public VelocitySample(float v, float t) {
		Vel = v;
		Time = t;
	}
}

public class ScrollVelocitySamples {
	LinkedList<VelocitySample> Samples;
	public float RetentionTime = 0.050f;

	public ScrollVelocitySamples() {
		Samples = new LinkedList<VelocitySample>();
	}

	public int SampleCount() {
		return Samples.Count;
	}

	public void ClearSamples() {
		Samples.Clear();
	}

	/// <summary>
	/// Take the next sample, should be called every Fixed Update
	/// </summary>
	public void UpdateSamples(float nextVelocitySample) {
		ClearOldSamples();
		// Converts the displacement to a velocity by dividing by deltaTime, then stamps the sample
		// with fixedTime.
		Samples.AddLast(new VelocitySample(nextVelocitySample / Time.deltaTime, Time.fixedTime));
	}

	/// <summary>
	/// Calculate the average velocity over the sampled period
	/// </summary>
	public float AverageVelocity() {
		ClearOldSamples();
		float totalTime = 0.0f;
		foreach (VelocitySample vs in Samples) {
			totalTime += vs.Time;
		}
		float weightedSum = 0.0f;
		foreach (VelocitySample vs in Samples) {
			// Each weight is the sample's timestamp over the sum of timestamps, e.g. velocities 10
			// and 20 at times 1.00 and 1.02 give about 15.05; an empty list returns 0.
			float coeff = vs.Time / totalTime;
			weightedSum += vs.Vel * coeff;
		}
		return weightedSum;
	}

	/// <summary>
	/// The last velocity.
	/// </summary>
	public float LastVelocity() {
		if (Samples.Count > 0) 
			return Samples.Last.Value.Vel;
		else
			return 0.0f;
	}

	public void Dump() {
		foreach (var v in Samples) {
			Debug.Log(v.Vel);
		}
	}

	protected void ClearOldSamples() {
		var cur = Samples.First;
		float t = Time.fixedTime;
		while (cur != null) {
			LinkedListNode<VelocitySample> next = cur.Next;
			// Samples are in time order, so pruning stops at the first one that is young enough;
			// with a 0.02 s step, ages 0, 0.02 and 0.04 survive.
			if (t - cur.Value.Time > RetentionTime) {
				Samples.Remove(cur);
			} else {
				break;
			}
			cur = next;
		}
	}
}
