using UnityEngine;

/// <summary>
/// A clue-power icon drawn inside a line of text, in place of the word "cluepower".
/// </summary>
public class CluePowerWord : IconWord
{
    /// <summary>
    /// The icon takes the given width in the line and is scaled as a heart of that width.
    /// </summary>
    public CluePowerWord(Transform icon, float width)
    {
        mTx = icon;
        mWidth = width;
        mScale = width / HeartManager.HEART_SIZE.x;
    }
}
