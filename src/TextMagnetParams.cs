using UnityEngine;

/// <summary>
/// Timing shared by the text on magnets: how long a word flip takes, and how text too long for its
/// magnet scrolls (see MagnetFadeTextContents).
/// </summary>
[System.Serializable]
public class TextMagnetParams {
    public float ChangeWordFlipTime = 0.5f;        // seconds for a magnet to flip to new text
    public float DefeatFlipTimeSpacing = 0.15f;    // seconds between word flips when a puzzle is lost
    public float ScrollPause = 2f;                 // seconds of pause between scrolls
    public float ScrollInOutTime = 0.5f;           // seconds for text to scroll into/out of view
    public float ScrollPixelsPerSecond = 120f;     // scroll speed in screen pixels
}
