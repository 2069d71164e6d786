// Stand-in for the Unity engine: UnityEngine.Component (with the Unity 4 shortcuts) and UnityEngine.Behaviour.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Something attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }

        public Transform transform { get { return mGameObject.transform; } }

        public override string name
        {
            get { return mGameObject == null ? base.name : mGameObject.name; }
            set { if (mGameObject == null) base.name = value; else mGameObject.name = value; }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }

        public T GetComponent<T>() where T : Component
        {
            return mGameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in mGameObject.mComponents)
                if (!c.mDestroyed && c is T) list.Add((T)c);
            return list.ToArray();
        }

        /// <summary>The first T on this object or its children, depth first, on active objects only.</summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            List<Component> result = new List<Component>();
            mGameObject.GetComponentsInChildren(typeof(T), false, result, true);
            return result.Count > 0 ? (T)result[0] : null;
        }

        /// <summary>Every T on this object and its children, depth first, on active objects only.</summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false);
        }

        /// <summary>Every T on this object and its children, depth first; inactive objects too when includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<Component> result = new List<Component>();
            mGameObject.GetComponentsInChildren(typeof(T), includeInactive, result, false);
            T[] arr = new T[result.Count];
            for (int i = 0; i < arr.Length; i++) arr[i] = (T)result[i];
            return arr;
        }

        /// <summary>Called by the engine when the component is destroyed (after OnDisable/OnDestroy).</summary>
        internal virtual void OnRemoved() { }

        /// <summary>Copies the stand-in's own state into a fresh component of the same type (used by Instantiate).</summary>
        internal virtual void CopyStateTo(Component copy, Cloner cloner)
        {
            cloner.CopyAllFields(this, copy);
        }
    }

    /// <summary>
    /// A component that can be enabled and disabled.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && mGameObject != null && mGameObject.activeInHierarchy)
                {
                    if (value) mb.Activate();
                    else mb.Deactivate(false);
                }
            }
        }
    }
}
