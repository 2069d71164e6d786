using UnityEngine;

public class AngleUtilities
{
    public AngleUtilities() { }

    // Returns the angle from a1 -> a2.
    // If diff's absolute value > 180, then rotating by the opposite angle will give a smaller difference (and
    // hence be more efficient).
    public static float CircularDifference(float a1, float a2)
    {
        a1 %= 360;
        if (a1 < -180)
        {
            a1 += 360;
        }
        if (a1 > 180)
        {
            a1 -= 360;
        }
        a2 %= 360;
        if (a2 < -180)
        {
            a2 += 360;
        }
        if (a2 > 180)
        {
            a2 -= 360;
        }


        float positive_a1 = a1 < 0 ? a1 + 360 : a1;
        float positive_a2 = a2 < 0 ? a2 + 360 : a2;
        float a2_less_a1 = positive_a2 - positive_a1;
        if (Mathf.Abs(a2_less_a1) > 180f)
        {
            a2_less_a1 -= 360f * Mathf.Sign(a2_less_a1);
        }
        Asserts.Assert(a2_less_a1 <= 180);
        return a2_less_a1;
    }

}
