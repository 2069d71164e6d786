using UnityEngine;

/// <summary>
/// Measures interface items by the renderers under them, in world space.
/// </summary>
public static class InterfaceUtils
{
    /// <summary>
    /// World bounds enclosing the renderers of the transform and its active children, made depth
    /// thick in y (flat text and quads have no thickness of their own). A transform with no
    /// renderer gives a zero box at its position.
    /// </summary>
    public static Bounds CombinedOverallBoundsFromChildren(Transform tx, float depth)
    {
        Bounds b = CombinedBounds(tx, false);
        Vector3 size = b.size;
        size.y = depth;
        b.size = size;
        return b;
    }

    /// <summary>
    /// Size of the world bounds enclosing the renderers of the transform and its active children.
    /// </summary>
    public static Vector3 CombinedBoundsSizeFromChildren(Transform tx)
    {
        return CombinedBounds(tx, false).size;
    }

    /// <summary>
    /// As above, made depth thick in y.
    /// </summary>
    public static Vector3 CombinedBoundsSizeFromChildren(Transform tx, float depth)
    {
        return CombinedOverallBoundsFromChildren(tx, depth).size;
    }

    /// <summary>
    /// World centre of the bounds enclosing the renderers of the transform and its children
    /// (inactive ones too when includeInactive is set).
    /// </summary>
    public static Vector3 CombinedCenterFromChildren(Transform tx, bool includeInactive)
    {
        return CombinedBounds(tx, includeInactive).center;
    }

    static Bounds CombinedBounds(Transform tx, bool includeInactive)
    {
        Renderer[] renderers = includeInactive
            ? tx.GetComponentsInChildren<Renderer>(true)
            : tx.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
        {
            return new Bounds(tx.position, Vector3.zero);
        }

        Vector3 min = renderers[0].bounds.center - renderers[0].bounds.extents;
        Vector3 max = renderers[0].bounds.center + renderers[0].bounds.extents;
        for (int i = 1; i < renderers.Length; i++)
        {
            Bounds rb = renderers[i].bounds;
            Vector3 rMin = rb.center - rb.extents;
            Vector3 rMax = rb.center + rb.extents;
            min = new Vector3(Mathf.Min(min.x, rMin.x), Mathf.Min(min.y, rMin.y), Mathf.Min(min.z, rMin.z));
            max = new Vector3(Mathf.Max(max.x, rMax.x), Mathf.Max(max.y, rMax.y), Mathf.Max(max.z, rMax.z));
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }
}
