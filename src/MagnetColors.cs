using UnityEngine;

/// <summary>
/// The magnet colour palette. The magnet meshes take their colour from a palette texture, one
/// colour per row, so a colour is chosen by the V texture coordinate of its row.
/// </summary>
public static class MagnetColors
{
    /// <summary>
    /// Tint for grayed-out image magnets.
    /// </summary>
    public static Color Gray = new Color(0.5f, 0.5f, 0.5f, 1f);

    /// <summary>
    /// The palette rows, top to bottom.
    /// </summary>
    private static Color[] sPalette = new Color[]
    {
        new Color(1f, 0f, 0f, 1f),      // red
        new Color(1f, 0.5f, 0f, 1f),    // orange
        new Color(1f, 1f, 0f, 1f),      // yellow
        new Color(0f, 1f, 0f, 1f),      // green
        new Color(0f, 1f, 1f, 1f),      // cyan
        new Color(0f, 0f, 1f, 1f),      // blue
        new Color(0.5f, 0f, 0.5f, 1f),  // purple
        new Color(1f, 0f, 1f, 1f),      // magenta
        new Color(1f, 1f, 1f, 1f),      // white
        new Color(0.5f, 0.5f, 0.5f, 1f), // gray
        new Color(0f, 0f, 0f, 1f),      // black
    };

    /// <summary>
    /// V value of the middle of the colour's palette row; found says whether the colour is in the
    /// palette at all (0 is returned when it is not).
    /// </summary>
    public static float GetColorUv_AndFound(Color c, out bool found)
    {
        for (int i = 0; i < sPalette.Length; i++)
        {
            if (SameColor(sPalette[i], c))
            {
                found = true;
                return 1f - (i + 0.5f) / sPalette.Length;
            }
        }
        found = false;
        return 0f;
    }

    /// <summary>
    /// V value of the colour's palette row; a colour missing from the palette gives 0.
    /// </summary>
    public static float GetColorUv_VValue(Color c)
    {
        bool found;
        return GetColorUv_AndFound(c, out found);
    }

    static bool SameColor(Color a, Color b)
    {
        const float tolerance = 1f / 255f;
        return Mathf.Abs(a.r - b.r) <= tolerance && Mathf.Abs(a.g - b.g) <= tolerance
            && Mathf.Abs(a.b - b.b) <= tolerance;
    }
}
