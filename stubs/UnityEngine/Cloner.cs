// Stand-in for the Unity engine: the copying behind Object.Instantiate (Unity's serializer, as far as Instantiate uses it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject hierarchy: new components of each type, their serialized fields copied, and references
    /// into the copied hierarchy pointed at the copies. Awake/OnEnable run on the copies once all are copied.
    /// </summary>
    internal sealed class Cloner
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 7;

        readonly Dictionary<Object, Object> mMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        readonly List<KeyValuePair<Component, Component>> mPairs = new List<KeyValuePair<Component, Component>>();
        readonly List<GameObject> mCopies = new List<GameObject>();

        internal static Dictionary<Object, Object> CloneHierarchy(GameObject src)
        {
            Cloner cloner = new Cloner();
            GameObject root = cloner.CloneObject(src, null);
            foreach (KeyValuePair<Component, Component> pair in cloner.mPairs)
            {
                if (pair.Key is MonoBehaviour)
                {
                    ((Behaviour)pair.Value).mEnabled = ((Behaviour)pair.Key).mEnabled;
                    cloner.CopySerializedFields(pair.Key, pair.Value, pair.Key.GetType(), typeof(MonoBehaviour), 0);
                }
                else
                {
                    pair.Key.CopyStateTo(pair.Value, cloner);
                }
            }
            root.transform.mLocalPosition = src.transform.position;
            root.transform.mLocalRotation = src.transform.rotation;
            foreach (GameObject go in cloner.mCopies)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.mComponents.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && go.activeInHierarchy) mb.Activate();
                }
            }
            return cloner.mMap;
        }

        GameObject CloneObject(GameObject src, Transform parent)
        {
            GameObject go = new GameObject(parent == null ? src.name + "(Clone)" : src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            go.mActiveSelf = src.mActiveSelf;
            mMap[src] = go;
            mCopies.Add(go);
            Transform t = go.transform;
            mMap[src.transform] = t;
            mPairs.Add(new KeyValuePair<Component, Component>(src.transform, t));
            if (parent != null)
            {
                t.mParent = parent;
                parent.mChildren.Add(t);
            }
            foreach (Component c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                mMap[c] = copy;
                mPairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform.mChildren)
                if (!child.gameObject.mDestroyed) CloneObject(child.gameObject, t);
            return go;
        }

        /// <summary>Copies every field of a stand-in component (its whole state), below Component.</summary>
        internal void CopyAllFields(Component src, Component dst)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, false, 0));
            }
        }

        /// <summary>Copies the public and [SerializeField] fields of serializable types, declared between type and stop.</summary>
        void CopySerializedFields(object src, object dst, Type type, Type stop, int depth)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, true, depth));
                }
            }
        }

        /// <summary>
        /// As Unity's serializer does for a new component: serialized fields of array, List and
        /// [Serializable] class types are never null, but empty or new.
        /// </summary>
        internal static void FillSerializedDefaults(object obj, Type type, Type stop, int depth)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.GetValue(obj) != null) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || !IsSerializable(ft)) continue;
                    if (ft.IsArray) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType) f.SetValue(obj, Activator.CreateInstance(ft));
                    else if (depth < MaxDepth && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        object value = Activator.CreateInstance(ft, true);
                        FillSerializedDefaults(value, ft, typeof(object), depth + 1);
                        f.SetValue(obj, value);
                    }
                }
            }
        }

        object CopyValue(object value, Type type, bool serialized, int depth)
        {
            // A null is kept as null here, whereas Unity's Instantiate, which goes through its
            // serializer, gives a null serialized array or List an empty one and a null
            // [Serializable] class field a new instance.
            if (value == null) return null;
            if (value is Object)
            {
                Object mapped;
                return mMap.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            Type vt = value.GetType();
            // A struct is returned whole, so an Object reference inside a serialized struct keeps
            // pointing at the original, unlike Unity's Instantiate, which points references into
            // the copied hierarchy at the copies wherever they sit in serialized data.
            if (vt.IsValueType || value is string) return value;
            if (vt.IsArray && vt.GetArrayRank() == 1)
            {
                Array a = (Array)value;
                Type et = vt.GetElementType();
                Array copy = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), et, serialized, depth), i);
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                Type et = vt.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in list) copy.Add(CopyValue(item, et, serialized, depth));
                return copy;
            }
            if (IsSerializableClass(vt) && depth < MaxDepth)
            {
                object copy = Activator.CreateInstance(vt, true);
                CopySerializedFields(value, copy, vt, typeof(object), depth + 1);
                return copy;
            }
            return value;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return t.Namespace == "UnityEngine" || (t.IsDefined(typeof(SerializableAttribute), false) && !IsCoreLib(t));
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsListElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsListElement(t.GetGenericArguments()[0]);
            return IsSerializableClass(t);
        }

        static bool IsListElement(Type t)
        {
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
            return IsSerializable(t);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !IsCoreLib(t) && !typeof(Object).IsAssignableFrom(t);
        }

        static bool IsCoreLib(Type t) { return t.Assembly == typeof(object).Assembly; }
    }
}
