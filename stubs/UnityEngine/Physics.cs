// Stand-in for the Unity engine: UnityEngine.Physics, RaycastHit, Collider, BoxCollider, SphereCollider, Rigidbody, Joint, SpringJoint and their enums.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Raycasts against the active colliders, and the fixed-step integration of rigidbodies and spring joints
    /// (run by Engine.Frame after each FixedUpdate), then the trigger messages.
    /// </summary>
    public static class Physics
    {
        internal static readonly List<Collider> Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        internal static readonly List<SpringJoint> Springs = new List<SpringJoint>();

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>The nearest hit within distance on an active, enabled collider whose layer is in layerMask; a ray starting inside a collider does not hit it.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            float best = distance;
            Colliders.RemoveAll(c => c.mDestroyed);
            foreach (Collider c in Colliders)
            {
                if (c.mGameObject == null || !c.enabled || !c.mGameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.mGameObject.layer)) == 0) continue;
                float t;
                if (c.Intersect(ray, out t) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { mCollider = c, distance = t, point = ray.origin + ray.direction * t };
                }
            }
            return found;
        }

        internal static void Step(float dt)
        {
            Springs.RemoveAll(s => s.mDestroyed);
            Bodies.RemoveAll(b => b.mDestroyed);
            foreach (SpringJoint s in Springs.ToArray())
                if (s.mGameObject != null && s.mGameObject.activeInHierarchy) s.Apply(dt);
            foreach (Rigidbody b in Bodies.ToArray())
                if (b.mGameObject != null && b.mGameObject.activeInHierarchy) b.Integrate(dt);
            Triggers();
        }

        static HashSet<(Collider, Collider)> sTouching = new HashSet<(Collider, Collider)>();

        static bool Live(Collider c) { return c != null && c.enabled && c.mGameObject.activeInHierarchy; }

        /// <summary>OnTriggerEnter / OnTriggerExit to both objects as a body's collider and another collider, one of
        /// them a trigger, come to overlap or part (by world bounds); a pair that goes inactive parts silently.</summary>
        static void Triggers()
        {
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody b in Bodies)
            {
                Collider a = b.GetComponent<Collider>();
                if (!Live(a)) continue;
                Bounds ab = a.WorldBounds();
                foreach (Collider c in Colliders)
                {
                    if (c == a || !Live(c) || !(a.isTrigger || c.isTrigger)) continue;
                    if (!ab.Intersects(c.WorldBounds())) continue;
                    now.Add(a.GetHashCode() < c.GetHashCode() ? (a, c) : (c, a));
                }
            }
            foreach ((Collider, Collider) p in now)
                if (!sTouching.Contains(p)) Touch("OnTriggerEnter", p);
            foreach ((Collider, Collider) p in sTouching)
                if (!now.Contains(p) && Live(p.Item1) && Live(p.Item2)) Touch("OnTriggerExit", p);
            sTouching = now;
        }

        static void Touch(string message, (Collider, Collider) p)
        {
            p.Item1.gameObject.SendMessage(message, p.Item2, SendMessageOptions.DontRequireReceiver);
            p.Item2.gameObject.SendMessage(message, p.Item1, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Where a ray enters the box [min, max] (slab test); false when it misses or starts inside.</summary>
        internal static bool IntersectBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float t)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-12f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / dir[i];
                float t2 = (max[i] - origin[i]) / dir[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            if (tMin < 0f) return false;
            t = tMin;
            return true;
        }
    }

    /// <summary>
    /// What a raycast hit.
    /// </summary>
    public struct RaycastHit
    {
        internal Collider mCollider;

        public Vector3 point;
        public float distance;

        public Collider collider { get { return mCollider; } }
        public Transform transform { get { return mCollider == null ? null : mCollider.transform; } }
        public Rigidbody rigidbody { get { return mCollider == null ? null : mCollider.GetComponent<Rigidbody>(); } }
    }

    /// <summary>
    /// Base of the colliders: raycasts test it by its world bounds unless a subclass knows better.
    /// </summary>
    public class Collider : Component
    {
        internal bool enabled = true;

        public bool isTrigger;

        internal Collider() { Physics.Colliders.Add(this); }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        internal virtual bool Intersect(Ray ray, out float t)
        {
            Bounds b = WorldBounds();
            return Physics.IntersectBox(ray.origin, ray.direction, b.min, b.max, out t);
        }

        /// <summary>The point of the collider's world bounds nearest to position.</summary>
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = WorldBounds();
            Vector3 min = b.min, max = b.max;
            return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
        }

        /// <summary>The world bounds of a local box (all eight corners transformed).</summary>
        internal Bounds LocalBoxToWorld(Vector3 center, Vector3 size)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 w = transform.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    /// <summary>
    /// A box (center and size in its transform's space); raycasts test it as an oriented box.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds() { return LocalBoxToWorld(center, size); }

        internal override bool Intersect(Ray ray, out float t)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            return Physics.IntersectBox(o, d, center - size * 0.5f, center + size * 0.5f, out t);
        }
    }

    /// <summary>
    /// A sphere (CreatePrimitive's collider); raycasts test its world bounds.
    /// </summary>
    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override Bounds WorldBounds() { return LocalBoxToWorld(center, Vector3.one * (radius * 2f)); }
    }

    public enum ForceMode
    {
        Impulse = 1
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezeRotation = 112
    }

    /// <summary>
    /// A moving body: each fixed step gravity (if useGravity), drag and the constraints act on its velocity,
    /// which then moves its transform. A kinematic body stays where the code puts it.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero;
        internal Vector3 angularVelocity = Vector3.zero;
        public float drag = 0f;
        public float angularDrag = 0.05f;
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints = RigidbodyConstraints.None;

        internal Rigidbody() { Physics.Bodies.Add(this); }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            velocity += force / Mass;
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            angularVelocity += torque / Mass;
        }

        internal float Mass { get { return mass > 0f ? mass : 1f; } }

        internal void Integrate(float dt)
        {
            if (isKinematic) return;
            if (useGravity) velocity += Physics.gravity * dt;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            int c = (int)constraints;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0f;
            if ((c & 8) != 0) velocity.z = 0f;
            if ((c & 16) != 0) angularVelocity.x = 0f;
            if ((c & 32) != 0) angularVelocity.y = 0f;
            if ((c & 64) != 0) angularVelocity.z = 0f;
            if (velocity.sqrMagnitude > 0f) transform.position = transform.position + velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
        }
    }

    /// <summary>
    /// Base of the joints: the body this one is connected to. Connecting records the connected body's
    /// point under the joint, so the joint holds the two in the relative place they had then.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        Rigidbody mConnectedBody;
        internal Vector3 mConnectedAnchor;

        public Rigidbody connectedBody
        {
            get { return mConnectedBody; }
            set
            {
                mConnectedBody = value;
                if (value != null) mConnectedAnchor = value.transform.InverseTransformPoint(transform.position);
            }
        }
    }

    /// <summary>
    /// A spring: each fixed step pulls its own body and the connected body together with spring times the
    /// distance between the anchor points, damped with damper times their relative velocity (over each mass).
    /// </summary>
    public class SpringJoint : Joint
    {
        public float spring = 2f;
        public float damper = 0.2f;

        internal SpringJoint() { Physics.Springs.Add(this); }

        internal void Apply(float dt)
        {
            Rigidbody other = connectedBody;
            if (other == null) return;
            Rigidbody own = GetComponent<Rigidbody>();
            Vector3 a = transform.position;
            Vector3 b = other.transform.TransformPoint(mConnectedAnchor);
            Vector3 va = own != null && !own.isKinematic ? own.velocity : Vector3.zero;
            Vector3 vb = other.isKinematic ? Vector3.zero : other.velocity;
            Vector3 force = (a - b) * spring + (va - vb) * damper;
            if (!other.isKinematic) other.velocity += force / other.Mass * dt;
            if (own != null && !own.isKinematic) own.velocity -= force / own.Mass * dt;
        }
    }
}
