using UnityEngine;

/// <summary>
/// Standard sink for elements on the fridge: planar moves run straight across the fridge, along
/// world x.
/// </summary>
public class StandardFridgeSink : StandardSinkBase
{
    protected override Vector3 PlanarAxis
    {
        get { return Vector3.right; }
    }
}
