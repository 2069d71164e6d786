using UnityEngine;

/// <summary>
/// Small numeric helpers shared by the splines, bounces and random choices.
/// </summary>
public static class MathUtils
{
    /// <summary>
    /// A coin flip.
    /// </summary>
    public static bool RandBool
    {
        get { return Random.value < 0.5f; }
    }

    /// <summary>
    /// Number of decimal digits in a value; 0 has one digit and the sign is not counted.
    /// </summary>
    public static int DigitCount(int value)
    {
        int count = 1;
        value = Mathf.Abs(value);
        while (value >= 10)
        {
            value /= 10;
            ++count;
        }
        return count;
    }

    public static double Max(double a, double b)
    {
        return a > b ? a : b;
    }

    /// <summary>
    /// Splits t in [0, 1] over count equal pieces: the piece index (0 to count - 1) and how far
    /// into that piece t lies (0 to 1). t = 1 gives the end of the last piece.
    /// </summary>
    public static void IndexAndFrac(float t, int count, out int index, out float frac)
    {
        float x = Mathf.Clamp01(t) * count;
        index = Mathf.Min((int)x, count - 1);
        frac = x - index;
    }

    /// <summary>
    /// Quadratic ease in and out from start (t = 0) to end (t = 1).
    /// </summary>
    public static float EaseInOutQuad(float t, float start, float end)
    {
        float change = end - start;
        t *= 2f;
        if (t < 1f)
        {
            return start + change * 0.5f * t * t;
        }
        t -= 1f;
        return start - change * 0.5f * (t * (t - 2f) - 1f);
    }

    /// <summary>
    /// A punch over t in [0, 1]: eases up from 0 to 1 in the first third, then settles back to 0
    /// at the end.
    /// </summary>
    public static float PunchThird(float t)
    {
        t = Mathf.Clamp01(t);
        const float third = 1f / 3f;
        if (t < third)
        {
            float u = t / third;
            return u * (2f - u);
        }
        float d = (t - third) / (1f - third);
        return 1f - d * d * (3f - 2f * d);
    }
}
