using UnityEngine;

/// <summary>
/// An icon placed inside a line of text in place of a word. Packing leaves spaces for it and
/// records where it landed (Line, LineIndex, LineOffset); placing the line then moves Tx there and
/// scales it by Scale.
/// </summary>
public abstract class IconWord : DisplayableWord
{
    /// <summary>
    /// The text unit the icon was packed into.
    /// </summary>
    public HintTextUnit Line;
    /// <summary>
    /// Line of that unit the icon sits on, counted from the top.
    /// </summary>
    public int LineIndex;
    /// <summary>
    /// Distance from the line's left edge to the icon's centre.
    /// </summary>
    public float LineOffset;
    public int TextUnitIndex = -1;

    protected Transform mTx;
    protected float mWidth;
    protected float mScale = 1f;

    public Transform Tx { get { return mTx; } }

    /// <summary>
    /// Width the icon takes in the line.
    /// </summary>
    public float Width { get { return mWidth; } }

    /// <summary>
    /// Uniform local scale given to the icon when the line is placed.
    /// </summary>
    public float Scale { get { return mScale; } }

    /// <summary>
    /// Height of the icon's centre between the font's baseline (0) and median (1).
    /// </summary>
    public float PlacementInterpolant { get { return 0.5f; } }

    /// <summary>
    /// Number of spaces of the font at textScale that cover the icon's width, rounded up.
    /// </summary>
    public int Spaces(FontHeights font, float textScale)
    {
        return Mathf.CeilToInt(mWidth / font.Whitespace(textScale));
    }

    public string VisibleText { get { return string.Empty; } }
    public string ActualText { get { return string.Empty; } }
    public bool isPhraseWord { get { return false; } }
    public bool isIconWord { get { return true; } }
    public bool isNewline { get { return false; } }
}
