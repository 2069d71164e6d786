// Stand-in for the Unity engine: UnityEngine.Ray.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A ray from an origin along a direction (kept normalized), as in Unity.
    /// </summary>
    public struct Ray
    {
        Vector3 mOrigin;
        Vector3 mDirection;

        public Ray(Vector3 origin, Vector3 direction) { mOrigin = origin; mDirection = direction.normalized; }

        public Vector3 origin { get { return mOrigin; } set { mOrigin = value; } }
        public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }

        public Vector3 GetPoint(float distance) { return mOrigin + mDirection * distance; }

        public override string ToString()
        {
            return String.Format("Origin: {0}, Dir: {1}", mOrigin, mDirection);
        }
    }
}
