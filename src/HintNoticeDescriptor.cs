using UnityEngine;

/// <summary>
/// The freezer notice prefab of one hint type, and the icon texture it shows. Tex is known once
/// Initialized is set.
/// </summary>
[System.Serializable]
public class HintNoticeDescriptor {
    public HintType HType;
    public Transform Prefab;
    public Texture Tex;
    public bool Initialized;
}
