using UnityEngine;

/// <summary>
/// Ray and plane intersection.
/// </summary>
public static class IntrxRayPlane
{
    /// <summary>
    /// Returns 1 when the ray meets the plane at or ahead of its origin, giving the distance along
    /// the ray and the point. Returns -1 when the ray runs parallel to the plane (distance 0, the
    /// point is the origin) or meets it only behind its origin (negative distance, the point
    /// behind).
    /// </summary>
    public static int Intersect(Ray ray, Plane plane, out float t, out Vector3 intersection)
    {
        bool hit = plane.Raycast(ray, out t);
        intersection = ray.origin + ray.direction * t;
        return hit ? 1 : -1;
    }
}
