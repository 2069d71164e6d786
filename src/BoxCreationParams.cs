using UnityEngine;

/// <summary>
/// How MagnetMaker builds one text box (a flat ColoredBox label): the box prefab to copy, the text
/// prefab and scale, and where the text sits.
/// </summary>
public class BoxCreationParams {
    public ColoredBox Box;
    public float TextScale;
    public TextAnchor Anchor;
    public Transform TextPrefab;       // prefab holding the TextMesh

    public BoxCreationParams(ColoredBox box, float textScale, TextAnchor anchor, Transform textPrefab) {
        Box = box;
        TextScale = textScale;
        Anchor = anchor;
        TextPrefab = textPrefab;
    }
}
