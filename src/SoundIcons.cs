using UnityEngine;

/// <summary>
/// The sound-effect and music mute icons shown beside the hearts; sized to match the clue-power
/// icon and hidden when the game hides its sound icons.
/// </summary>
public class SoundIcons : MonoBehaviour
{
    public Transform SfxIcon;
    public Transform MusicIcon;

    /// <summary>
    /// Scales both icons to the given world size.
    /// </summary>
    public void ResizeIcons(float size)
    {
        Vector3 scale = new Vector3(size, size, size);
        if (SfxIcon != null)
        {
            SfxIcon.localScale = scale;
        }
        if (MusicIcon != null)
        {
            MusicIcon.localScale = scale;
        }
    }

    /// <summary>
    /// Hides the icons, with this object.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
