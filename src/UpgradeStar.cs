using UnityEngine;

/// <summary>
/// One upgrade star on a store icon or item description. Its renderer shows the filled or empty
/// star texture; the owner places it through Tx.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class UpgradeStar : MonoBehaviour
{
    public Transform Tx { get { return transform; } }
}
