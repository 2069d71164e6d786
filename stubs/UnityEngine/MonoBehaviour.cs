// Stand-in for the Unity engine: UnityEngine.MonoBehaviour (messages found by name, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of the game's scripts. The engine calls Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate,
    /// OnDisable, OnDestroy and the application messages by name, whatever their access level.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;
        internal bool mOnEnabled;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        /// <summary>Starts the coroutine method of that name (with 0 or 1 parameter); StopCoroutine(name) can stop it.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = FindMethod(GetType(), methodName, value != null ? 1 : -1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
            IEnumerator routine = Call(m, args) as IEnumerator;
            if (routine == null) return null;
            return StartCoroutine(routine, methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!mGameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine, methodName);
            Engine.Coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in Engine.Coroutines)
                if (co.mOwner == this && co.mMethodName == methodName) co.mDone = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.Coroutines)
                if (co.mOwner == this) co.mDone = true;
        }

        // ---- lifecycle, driven by GameObject, Behaviour and Engine ----

        internal void Activate()
        {
            if (mDestroyed) return;
            if (!mAwoken)
            {
                mAwoken = true;
                SendMessageByName("Awake", null);
                if (mDestroyed || !mGameObject.activeInHierarchy) return;
            }
            if (mEnabled && !mOnEnabled)
            {
                mOnEnabled = true;
                SendMessageByName("OnEnable", null);
            }
        }

        internal void Deactivate(bool stopCoroutines)
        {
            if (stopCoroutines) StopAllCoroutines();
            if (!mOnEnabled) return;
            mOnEnabled = false;
            SendMessageByName("OnDisable", null);
        }

        internal bool IsRunning { get { return mOnEnabled && !mDestroyed && mEnabled; } }

        // ---- message lookup ----

        static readonly Dictionary<(Type, string, int), MethodInfo> sMethods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The method of that name on the type or a base type below MonoBehaviour, any access; paramCount -1 means 0 or 1.</summary>
        internal static MethodInfo FindMethod(Type type, string methodName, int paramCount)
        {
            (Type, string, int) key = (type, methodName, paramCount);
            MethodInfo found;
            if (sMethods.TryGetValue(key, out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != methodName || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (paramCount == -1 ? n <= 1 : n == paramCount) { found = m; break; }
                }
            }
            sMethods[key] = found;
            return found;
        }

        internal object Call(MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>Calls the message with no argument, or with the one given; a method returning IEnumerator runs as a coroutine.</summary>
        internal void SendMessageByName(string methodName, object arg)
        {
            MethodInfo m = FindMethod(GetType(), methodName, arg == null ? 0 : 1);
            if (m == null) return;
            object result = Call(m, arg == null ? null : new object[] { arg });
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !mDestroyed && mGameObject.activeInHierarchy) StartCoroutine(routine, null);
        }

        /// <summary>Calls a message found by FindMethod, passing value when it takes a parameter (SendMessage).</summary>
        internal void Invoke(MethodInfo m, object value)
        {
            object result = Call(m, m.GetParameters().Length == 1 ? new object[] { value } : null);
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !mDestroyed && mGameObject.activeInHierarchy) StartCoroutine(routine, null);
        }
    }
}
