using System.Collections;
using UnityEngine;

/// <summary>
/// Picks random indices in [0, n) without repeating one until every index has been picked; then
/// all come back and picking starts over. Removed indices stay out until then.
/// </summary>
public class ChooseElimination
{
    protected int mMax;
    protected BitArray mAvailable;
    protected int mAvailableCount;

    public ChooseElimination() : this(0)
    {
    }

    public ChooseElimination(int n)
    {
        Reset(n);
    }

    /// <summary>
    /// Starts with only the set bits available; the full range is their count.
    /// </summary>
    public ChooseElimination(BitArray available)
    {
        mMax = available.Length;
        mAvailable = new BitArray(available);
        mAvailableCount = 0;
        for (int i = 0; i < mMax; i++)
        {
            if (mAvailable[i])
                mAvailableCount++;
        }
    }

    /// <summary>
    /// Makes every index in [0, n) available again.
    /// </summary>
    public void Reset(int n)
    {
        mMax = n;
        mAvailable = new BitArray(n, true);
        mAvailableCount = n;
    }

    /// <summary>
    /// The range size n.
    /// </summary>
    public int GetMaxChoice()
    {
        return mMax;
    }

    public void RemoveChoice(int choice)
    {
        if (mAvailable[choice])
        {
            mAvailable[choice] = false;
            mAvailableCount--;
        }
    }

    /// <summary>
    /// A random index not picked since the last refill; -1 when the range is empty.
    /// </summary>
    public void Choose(out int choice)
    {
        if (mMax <= 0)
        {
            choice = -1;
            return;
        }
        if (mAvailableCount <= 0)
            Reset(mMax);

        int skip = Random.Range(0, mAvailableCount);
        choice = -1;
        for (int i = 0; i < mMax; i++)
        {
            if (mAvailable[i])
            {
                if (skip == 0)
                {
                    choice = i;
                    break;
                }
                skip--;
            }
        }
        mAvailable[choice] = false;
        mAvailableCount--;
    }
}
