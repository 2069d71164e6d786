using System;
using UnityEngine;

/// <summary>
/// Text metrics of a font as the text layout uses them. FullHeight and the widths are world sizes
/// of one line at text scale 1; Ascender, Median, Baseline and Descender are heights within the
/// line as fractions of FullHeight, measured up from the bottom of the line box. The methods
/// take a text scale and return world sizes.
///
/// The defaults follow the engine's TextMesh measure: at character size 1 and font size 0 (or
/// 10) a line is 1 unit high and every character 0.5 wide, and its bounds cover the whole line
/// box, so the drawn text runs from the Descender (the box bottom) to the Ascender (the box top).
/// </summary>
[Serializable]
public class FontHeights
{
    public string Name;
    public float FullHeight = 1f;
    public float Ascender = 1f;
    public float Median = 0.7f;
    public float Baseline = 0.2f;
    public float Descender = 0f;
    /// <summary>
    /// Width of a space at scale 1.
    /// </summary>
    public float SpaceWidth = 0.5f;
    /// <summary>
    /// Width of an ordinary character (an "x" or a digit) at scale 1.
    /// </summary>
    public float XWidth = 0.5f;

    public FontHeights()
    {
    }

    public FontHeights(string name, float fullHeight)
    {
        Name = name;
        FullHeight = fullHeight;
        SpaceWidth = fullHeight * 0.5f;
        XWidth = fullHeight * 0.5f;
    }

    /// <summary>
    /// The shape of a font sized for a text mesh: one line is characterSize * fontSize / 10 high
    /// (font size 0 counts as 10), and a character half that wide.
    /// </summary>
    public FontHeights(FontHeights shape, TextMesh tm)
    {
        Name = shape.Name;
        Ascender = shape.Ascender;
        Median = shape.Median;
        Baseline = shape.Baseline;
        Descender = shape.Descender;

        int size = tm.fontSize == 0 ? 10 : tm.fontSize;
        FullHeight = tm.characterSize * size / 10f;
        SpaceWidth = FullHeight * 0.5f;
        XWidth = FullHeight * 0.5f;
    }

    /// <summary>
    /// Height of the drawn characters, from the descender to the ascender.
    /// </summary>
    public float CharacterHeight(float scale)
    {
        return (Ascender - Descender) * FullHeight * scale;
    }

    /// <summary>
    /// Height of lower-case letters, from the baseline to the median.
    /// </summary>
    public float XHeight(float scale)
    {
        return (Median - Baseline) * FullHeight * scale;
    }

    /// <summary>
    /// Distance from the bottom of the drawn characters up to the baseline.
    /// </summary>
    public float SpaceBelowBaseline(float scale)
    {
        return (Baseline - Descender) * FullHeight * scale;
    }

    /// <summary>
    /// Empty line space above the ascender.
    /// </summary>
    public float VacantSpaceAbove(float scale)
    {
        return (1f - Ascender) * FullHeight * scale;
    }

    /// <summary>
    /// Empty line space below the descender.
    /// </summary>
    public float VacantSpaceBelow(float scale)
    {
        return Descender * FullHeight * scale;
    }

    /// <summary>
    /// Width of a space.
    /// </summary>
    public float Whitespace(float scale)
    {
        return SpaceWidth * scale;
    }
}
