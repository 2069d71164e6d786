// Stand-in for the Unity engine: UnityEngine.GameObject, SendMessageOptions and PrimitiveType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A scene object: a Transform, a list of components, a tag, a layer and an active flag.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mDontDestroyOnLoad;
        Transform mTransform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            mTransform = new Transform();
            Attach(mTransform);
            Engine.Register(this);
        }

        public Transform transform { get { return mTransform; } }

        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag that is not
        /// defined is set.
        /// </summary>
        public string tag { get; set; }

        public int layer { get; set; }

        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!mActiveSelf || mDestroyed) return false;
                Transform p = mTransform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>Activates or deactivates the object; its behaviours get OnEnable/OnDisable (and Awake on first activation).</summary>
        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            Engine.HierarchyActiveChanged(this, was);
        }

        public Collider collider { get { return GetComponent<Collider>(); } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            // An object built inactive stands for one a scene or prefab holds, whose serialized data gives these fields values.
            if (c is MonoBehaviour && !activeInHierarchy) Cloner.FillSerializedDefaults(c, type, typeof(MonoBehaviour), 0);
            Attach(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && activeInHierarchy) mb.Activate();
            return c;
        }

        internal void Attach(Component c)
        {
            c.mGameObject = this;
            mComponents.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) Engine.Behaviours.Add(mb);
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in mComponents)
                if (!c.mDestroyed && c is T) list.Add((T)c);
            return list.ToArray();
        }

        /// <summary>Calls the method of that name (public or not, with 0 or 1 parameter) on every MonoBehaviour of this active object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in mComponents.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.mDestroyed) continue;
                    System.Reflection.MethodInfo m = MonoBehaviour.FindMethod(mb.GetType(), methodName, -1);
                    if (m == null) continue;
                    received = true;
                    mb.Invoke(m, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        internal void GetComponentsInChildren(Type type, bool includeInactive, List<Component> result, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in mComponents)
            {
                if (c.mDestroyed || !type.IsInstanceOfType(c)) continue;
                result.Add(c);
                if (firstOnly) return;
            }
            foreach (Transform child in mTransform.mChildren.ToArray())
            {
                child.gameObject.GetComponentsInChildren(type, includeInactive, result, firstOnly);
                if (firstOnly && result.Count > 0) return;
            }
        }

        /// <summary>A GameObject with a MeshFilter, a MeshRenderer with the default material and the matching collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // The MeshFilter gets no mesh here, whereas Unity fills it with the primitive's mesh.
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Default-Diffuse"));
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>().radius = 0.5f;
            else go.AddComponent<BoxCollider>();
            return go;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cylinder = 2,
        Cube = 3,
        Plane = 4,
        Quad = 5
    }
}
