using UnityEngine;

/// <summary>
/// How MagnetMaker builds one text magnet: the magnet to copy (its colour, height and depth), the
/// text prefab and scale, where the text sits, and the parent to place the magnet under.
/// </summary>
public class MagnetCreationParams {
    public MagnetBehavior Magnet;      // magnet prefab to copy; MakeUnique picks one when null
    public bool Grayed;                // the magnet starts grayed out
    public float TextScale;
    public TextAnchor Anchor;
    /// <summary>
    /// When set, Anchor replaces the anchor of the text prefab.
    /// </summary>
    public bool OverrideAlignment;
    public Transform TextPrefab;       // prefab holding the TextMesh
    public Transform Parent;           // null leaves the magnet at the scene root

    public MagnetCreationParams(ColoredMagnet magnet, float textScale, TextAnchor anchor, Transform textPrefab)
        : this(magnet, false, textScale, anchor, true, textPrefab) {
    }

    public MagnetCreationParams(ColoredMagnet magnet, float textScale, TextAnchor anchor, Transform textPrefab, Transform parent)
        : this(magnet, false, textScale, anchor, true, textPrefab) {
        Parent = parent;
    }

    public MagnetCreationParams(MagnetBehavior magnet, bool grayed, float textScale, TextAnchor anchor, bool overrideAlignment, Transform textPrefab) {
        Magnet = magnet;
        Grayed = grayed;
        TextScale = textScale;
        Anchor = anchor;
        OverrideAlignment = overrideAlignment;
        TextPrefab = textPrefab;
    }
}
