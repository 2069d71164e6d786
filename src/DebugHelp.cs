/*
 * Debug helpers: a conditional assertion, a wall-clock timer in UTC seconds, and a profiling class
 * whose members do nothing.
 */
using System;
using System.Diagnostics;

using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// CATEGORY: Organic.
/// 
/// REASON:   A catch-all for functions that make development easier.
/// </summary>

/* Asserts that will be desabled at compile time in release builds.
*/
public class Asserts 
{
    /// <summary>
    /// The call is removed from any call site compiled without _DEBUG defined, so only files that
    /// define the symbol keep their assertions.
    /// </summary>
    [Conditional("_DEBUG")] public static void Assert(bool condition) {
	if (!condition) Debug.LogError("Assertion failed!");
    }
}

/* Used for my rudimentary benchmarking 
*/
public class BasicTimer {
    public string Name;
    public DateTime MarkTime;
    public BasicTimer() {
	Name = "Anonymous";
	MarkFresh();
    }
    public BasicTimer(string timerName) {
	Name = timerName;
	MarkFresh();
    }
    public void MarkFresh() {
	MarkTime = DateTime.UtcNow;
    }
    /// <summary>
    /// Returns seconds since the last mark and moves the mark to now, so repeated calls time
    /// consecutive intervals.
    /// </summary>
    public double GetAndMarkTime() {
	DateTime n = DateTime.UtcNow;
	double seconds = DateTime.UtcNow.Subtract(MarkTime).TotalSeconds;
	MarkTime = n;
	return seconds;
    }
    public void PrintAndMarkFresh() {
	PrintElapsed();
	MarkFresh();
    }
    public void PrintAndMarkFresh(string msg) {
	PrintElapsed(msg);
	MarkFresh();
    }
    public void PrintElapsed() {
	double seconds = DateTime.UtcNow.Subtract(MarkTime).TotalSeconds;
	Debug.Log(Name + ": " + seconds);
    }
    public void PrintElapsed(string msg) {
	double seconds = DateTime.UtcNow.Subtract(MarkTime).TotalSeconds;
	Debug.Log(msg + ": " + seconds);
    }
}
public class ProfileStruct {
  public ProfileStruct() {
  }
  public ProfileStruct(string name) {
  }
  public void Hit() {
  }
  public void HitAndReport() {
  }
  public void Stop() {
  }
  public void Report() {
  }
  public void Reset() {
  }

  /// <summary>
  /// Every ProfileStruct member is empty, and this always reports false.
  /// </summary>
  public bool IsTiming() { return false; }
};
