// Stand-in for the Unity engine: UnityEngine.Plane.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A plane: the points p with Dot(normal, p) + distance == 0, as in Unity.
    /// </summary>
    public struct Plane
    {
        Vector3 mNormal;
        float mDistance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            mNormal = inNormal.normalized;
            mDistance = -Vector3.Dot(mNormal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            mNormal = inNormal.normalized;
            mDistance = d;
        }

        public Vector3 normal { get { return mNormal; } set { mNormal = value; } }
        public float distance { get { return mDistance; } set { mDistance = value; } }

        public float GetDistanceToPoint(Vector3 inPt) { return Vector3.Dot(mNormal, inPt) + mDistance; }

        /// <summary>
        /// Distance along the ray to the plane in enter; false when the ray is parallel (enter 0)
        /// or the plane is behind the ray's origin (enter negative).
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, mNormal);
            float ndot = -Vector3.Dot(ray.origin, mNormal) - mDistance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }
}
