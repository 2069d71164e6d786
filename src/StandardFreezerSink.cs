using UnityEngine;

/// <summary>
/// Standard sink for freezer list items, which lie yawed by their tilt angle: planar moves run
/// along the item's own tilted x axis.
/// </summary>
public class StandardFreezerSink : StandardSinkBase
{
    protected override Vector3 PlanarAxis
    {
        get { return Quaternion.Euler(0f, mTiltAngle, 0f) * Vector3.right; }
    }
}
