using System;
using UnityEngine;

/// <summary>
/// Brings hearts back over real time: while hearts are below full, one heart returns every
/// SecondsPerHeart, announced with MessageHeartRegenerated. The countdown start is saved with the
/// player data, so time away from the game counts too.
/// </summary>
public class HeartRegen : MonoBehaviour
{
    public float SecondsPerHeart = 1200f;

    /// <summary>
    /// DateTime.MinValue while no heart is on its way back.
    /// </summary>
    private DateTime mRegenStart = DateTime.MinValue;

    /// <summary>
    /// When the current heart's countdown began (UTC); DateTime.MinValue when not regenerating.
    /// </summary>
    public DateTime RegenStartTime
    {
        get { return mRegenStart; }
    }

    private bool IsRegenerating
    {
        get { return mRegenStart != DateTime.MinValue; }
    }

    /// <summary>
    /// Starts the countdown unless hearts are full. With keepRunning a countdown already under way
    /// goes on; otherwise it starts over now.
    /// </summary>
    public void BeginRegen(bool keepRunning)
    {
        if (HeartManager.FullPersistentHearts) {
            return;
        }
        if (keepRunning && IsRegenerating) {
            return;
        }
        mRegenStart = DateTime.UtcNow;
        new MessageHeartRegenBegin();
    }

    public void StopRegen()
    {
        mRegenStart = DateTime.MinValue;
    }

    /// <summary>
    /// Resumes a saved countdown and hands out every heart that came back while the game was
    /// away. A start in the future counts from now.
    /// </summary>
    public void AccountForTime(DateTime regenStart)
    {
        DateTime now = DateTime.UtcNow;
        if (regenStart > now) {
            regenStart = now;
        }
        mRegenStart = regenStart;
        if (!IsRegenerating) {
            BeginRegen(true);
            return;
        }
        CheckRegen();
    }

    /// <summary>
    /// Time left until the next heart; false (and zeros) when none is coming.
    /// </summary>
    public bool TimeToRegen(out int hours, out int minutes, out int seconds)
    {
        hours = minutes = seconds = 0;
        if (!IsRegenerating) {
            return false;
        }
        double remaining = SecondsPerHeart - (DateTime.UtcNow - mRegenStart).TotalSeconds;
        int total = Mathf.Max(0, Mathf.CeilToInt((float)remaining));
        hours = total / 3600;
        minutes = (total / 60) % 60;
        seconds = total % 60;
        return true;
    }

    void Update()
    {
        CheckRegen();
    }

    // Each elapsed period gives one heart; HeartManager stops the countdown once hearts are full.
    private void CheckRegen()
    {
        while (IsRegenerating && (DateTime.UtcNow - mRegenStart).TotalSeconds >= SecondsPerHeart) {
            mRegenStart = mRegenStart.AddSeconds(SecondsPerHeart);
            new MessageHeartRegenerated();
        }
    }
}
