using UnityEngine;

/// <summary>
/// A heart drawn inside a line of text, in place of the word "heart".
/// </summary>
public class HeartWord : IconWord
{
    /// <summary>
    /// The heart is drawn at the given scale; its width is the standard heart width at that scale.
    /// </summary>
    public HeartWord(FallApartHeart heart, float scale)
    {
        mTx = heart.transform;
        mScale = scale;
        mWidth = HeartManager.HEART_SIZE.x * scale;
    }
}
