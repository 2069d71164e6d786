/*
 * Rolled state for each vertex: length, angle, rotation, 2D offset, position without the offset,
 * and surface normal.
 */
using UnityEngine;

public struct PaperVert {

    public float RolledLength;
    public float RolledAngle;
    public Quaternion RolledRot;
    public Vector2 RolledOffset;
    public Vector3 UnoffsetPosition;
    public Vector3 SurfaceNormal;

    }
