// Stand-in for the Unity engine: UnityEngine.Camera (projections only; nothing is drawn).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A camera looking along its transform's forward (+z), orthographic or perspective, with the screen's aspect.
    /// </summary>
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Objects)
                {
                    if (go.mDestroyed || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Half the view's height at distance 1 (perspective) or the half height itself (orthographic).</summary>
        float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        /// <summary>A ray from the near plane through the viewport point (0..1 across the view).</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            float x = position.x * 2f - 1f, y = position.y * 2f - 1f;
            Quaternion rot = transform.rotation;
            if (orthographic)
            {
                float h = HalfHeight(1f);
                Vector3 local = new Vector3(x * h * aspect, y * h, nearClipPlane);
                return new Ray(transform.position + rot * local, rot * Vector3.forward);
            }
            float t = HalfHeight(1f);
            Vector3 dir = new Vector3(x * t * aspect, y * t, 1f);
            return new Ray(transform.position + rot * (dir * nearClipPlane), rot * dir);
        }

        /// <summary>The world point at the screen point, position.z world units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = position.x / Screen.width * 2f - 1f, y = position.y / Screen.height * 2f - 1f;
            float h = HalfHeight(position.z);
            Vector3 local = new Vector3(x * h * aspect, y * h, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>Whether part of a world box lies in the view between the clip planes: no side of the view has all its corners beyond it.</summary>
        internal bool Sees(Bounds b)
        {
            Vector3 lo = b.min, hi = b.max;
            int beyond = 63;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = Quaternion.Inverse(transform.rotation) * (new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z) - transform.position);
                float h = HalfHeight(p.z), w = h * aspect;
                beyond &= (p.x < -w ? 1 : 0) | (p.x > w ? 2 : 0) | (p.y < -h ? 4 : 0) | (p.y > h ? 8 : 0) | (p.z < nearClipPlane ? 16 : 0) | (p.z > farClipPlane ? 32 : 0);
            }
            return beyond == 0;
        }

        /// <summary>The screen point of a world position; z is its distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            float x = local.x / (h * aspect), y = local.y / h;
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }
    }
}
