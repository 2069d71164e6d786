// Stand-in for the Unity engine: UnityEngine.Transform (the scene hierarchy and TRS positions) and Space.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale relative to the parent; world values are computed along the parent chain.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 mLocalPosition = Vector3.zero;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        /// <summary>As in Unity, a rotation set is normalized, so default(Quaternion) sets identity.</summary>
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = Quaternion.Normalize(value); } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

        public Vector3 localEulerAngles
        {
            get { return mLocalRotation.eulerAngles; }
            set { mLocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = Quaternion.Normalize(mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Multiplies the local scales along the parent chain component by component and ignores
        /// rotation. Under a rotated parent with uneven scale, this can differ from Unity's
        /// lossyScale, which is taken from the world matrix.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        /// <summary>The parent; setting it keeps the world position, rotation and (as far as possible) scale.</summary>
        public Transform parent
        {
            get { return mParent; }
            set
            {
                // Nothing here stops a transform from taking its own descendant as parent, which
                // would loop the parent chain. Unity refuses such a parent and leaves the
                // hierarchy as it was.
                if (value == mParent) return;
                Vector3 pos = position;
                Quaternion rot = rotation;
                Vector3 scale = lossyScale;
                bool wasActive = gameObject.activeInHierarchy;
                if (mParent != null) mParent.mChildren.Remove(this);
                mParent = value;
                if (value != null) value.mChildren.Add(this);
                position = pos;
                rotation = rot;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                Engine.HierarchyActiveChanged(gameObject, wasActive);
            }
        }

        internal Transform root { get { return mParent == null ? this : mParent.root; } }

        public int childCount { get { return mChildren.Count; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(mLocalPosition, mLocalRotation, mLocalScale);
                return mParent == null ? local : mParent.localToWorldMatrix * local;
            }
        }

        /// <summary>A local point in world space.</summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
            return mParent == null ? v : mParent.TransformPoint(v);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = mParent == null ? p : mParent.InverseTransformPoint(p);
            v = Quaternion.Inverse(mLocalRotation) * (v - mLocalPosition);
            return new Vector3(Div(v.x, mLocalScale.x), Div(v.y, mLocalScale.y), Div(v.z, mLocalScale.z));
        }

        internal Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        internal Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        /// <summary>Moves by translation: along the transform's own axes (Space.Self) or the world's.</summary>
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
        }

        /// <summary>Rotates by the Euler angles about the transform's own axes (Space.Self) or the world's.</summary>
        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            if (relativeTo == Space.Self) mLocalRotation = mLocalRotation * Quaternion.Euler(eulerAngles);
            else rotation = Quaternion.Euler(eulerAngles) * rotation;
        }

        /// <summary>Turns the transform so its forward points at the world position (up stays towards world up).</summary>
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(dir);
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < mChildren.Count; i++) yield return mChildren[i];
        }

        internal override void OnRemoved() { }

        internal override void CopyStateTo(Component copy, Cloner cloner)
        {
            Transform t = (Transform)copy;
            t.mLocalPosition = mLocalPosition;
            t.mLocalRotation = mLocalRotation;
            t.mLocalScale = mLocalScale;
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }
}
