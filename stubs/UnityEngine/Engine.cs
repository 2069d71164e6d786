// Stand-in for the Unity engine: the player loop. Engine is the stand-in's own host API (not Unity's).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The host drives the game through this: one call to Frame per frame, Quit, Pause, and Reset between tests.
    /// </summary>
    public static class Engine
    {
        /// <summary>Builds the scene of a level (called by Application.LoadLevel after the old scene is gone).</summary>
        public static Action<int> LevelLoader;

        /// <summary>Number of levels the host can build (Application.levelCount).</summary>
        public static int LevelCount = 1;

        /// <summary>True once Quit (or Application.Quit) has been called.</summary>
        public static bool IsQuitting { get; private set; }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();

        struct PendingDestroy { public Object obj; public float time; }
        static readonly List<PendingDestroy> sDestroyQueue = new List<PendingDestroy>();
        static float sFixedAccumulator;
        static int sPendingLevel = -1;

        internal static void Register(GameObject go) { Objects.Add(go); }

        /// <summary>Runs one frame of deltaTime real seconds.</summary>
        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            // The clock here is the sum of the deltaTime values passed to Frame, unlike Unity's
            // realtimeSinceStartup, which reads the real clock.
            Time.realtimeSinceStartup += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            float frameDelta = Time.deltaTime;

            RunStarts();

            // Time.deltaTime is not capped here, unlike Unity, which limits it to
            // Time.maximumDeltaTime. A single long frame can therefore run any number of
            // FixedUpdate steps.
            sFixedAccumulator += frameDelta;
            while (sFixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                sFixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            RunStarts();
            CallAll("Update");
            RunCoroutines();
            // behaviours enabled during Update or a coroutine start before LateUpdate, as in Unity
            RunStarts();
            CallAll("LateUpdate");
            RunEndOfFrame();
            // Destroys that are due take effect only here, after the end-of-frame coroutines have
            // resumed. Unity finishes destruction before rendering, and so before
            // WaitForEndOfFrame resumes.
            ProcessDestroys();

            if (sPendingLevel >= 0)
            {
                int level = sPendingLevel;
                sPendingLevel = -1;
                DoLoadLevel(level);
                ProcessDestroys();
            }
        }

        /// <summary>Delivers OnApplicationQuit to every behaviour, marks the application as quitting and saves PlayerPrefs.</summary>
        public static void Quit()
        {
            IsQuitting = true;
            foreach (MonoBehaviour mb in Behaviours.ToArray())
                if (!mb.mDestroyed && mb.mAwoken) mb.SendMessageByName("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        /// <summary>Delivers OnApplicationPause(paused) to every behaviour.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
                if (!mb.mDestroyed && mb.mAwoken && mb.mGameObject.activeInHierarchy) mb.SendMessageByName("OnApplicationPause", paused);
        }

        /// <summary>Destroys every object without callbacks and zeroes the clock (between test cases).</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects)
            {
                go.mDestroyed = true;
                foreach (Component c in go.mComponents) c.mDestroyed = true;
            }
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            sDestroyQueue.Clear();
            sFixedAccumulator = 0f;
            sPendingLevel = -1;
            IsQuitting = false;
            Time.time = Time.deltaTime = Time.fixedTime = Time.realtimeSinceStartup = 0f;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Time.frameCount = 0;
            Application.sLoadedLevel = 0;
            PlayerPrefs.Forget();
        }

        internal static void LoadLevel(int level)
        {
            sPendingLevel = level;
        }

        static void DoLoadLevel(int level)
        {
            Application.sLoadedLevel = level;
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.mDestroyed || go.transform.parent != null || go.mDontDestroyOnLoad) continue;
                DestroyNow(go, true);
            }
            if (LevelLoader != null) LevelLoader(level);
            foreach (MonoBehaviour mb in Behaviours.ToArray())
                if (!mb.mDestroyed && mb.mAwoken && mb.mGameObject.activeInHierarchy) mb.SendMessageByName("OnLevelWasLoaded", level);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.mStarted || !mb.IsRunning) continue;
                mb.mStarted = true;
                mb.SendMessageByName("Start", null);
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (!mb.mStarted || !mb.IsRunning) continue;
                System.Reflection.MethodInfo m = MonoBehaviour.FindMethod(mb.GetType(), message, 0);
                if (m != null) mb.Call(m, null);
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (co.mDone) continue;
                if (co.mOwner.mDestroyed || !co.mOwner.mGameObject.activeInHierarchy) { co.mDone = true; continue; }
                if (co.Ready) co.Step();
            }
            Coroutines.RemoveAll(c => c.mDone);
        }

        static void RunEndOfFrame()
        {
            List<Coroutine> waiting = Coroutines.FindAll(c => c.WaitsForEndOfFrame);
            foreach (Coroutine co in waiting)
            {
                if (co.mDone || !co.WaitsForEndOfFrame) continue;
                if (co.mOwner.mDestroyed || !co.mOwner.mGameObject.activeInHierarchy) { co.mDone = true; continue; }
                co.Step();
            }
            Coroutines.RemoveAll(c => c.mDone);
        }

        internal static void QueueDestroy(Object obj, float time)
        {
            sDestroyQueue.Add(new PendingDestroy { obj = obj, time = time });
        }

        static void ProcessDestroys()
        {
            List<PendingDestroy> due = sDestroyQueue.FindAll(p => p.time <= Time.time);
            sDestroyQueue.RemoveAll(p => p.time <= Time.time);
            foreach (PendingDestroy p in due)
                if (!p.obj.mDestroyed) DestroyNow(p.obj, true);
        }

        /// <summary>Destroys now: a GameObject with its children and components (OnDisable, then OnDestroy), a component, or an asset.</summary>
        internal static void DestroyNow(Object obj, bool callbacks)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (callbacks && go.activeInHierarchy) SetActiveTree(go, false);
                DestroyTree(go, callbacks);
                Transform parent = go.transform.parent;
                if (parent != null) parent.mChildren.Remove(go.transform);
                return;
            }
            Component c = obj as Component;
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (c != null)
            {
                DestroyComponent(c, callbacks);
                c.mGameObject.mComponents.Remove(c);
                return;
            }
            obj.mDestroyed = true;
        }

        static void DestroyTree(GameObject go, bool callbacks)
        {
            foreach (Transform child in go.transform.mChildren.ToArray()) DestroyTree(child.gameObject, callbacks);
            foreach (Component c in go.mComponents.ToArray()) DestroyComponent(c, callbacks);
            go.mDestroyed = true;
            Objects.Remove(go);
        }

        static void DestroyComponent(Component c, bool callbacks)
        {
            if (c.mDestroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (callbacks)
                {
                    mb.Deactivate(true);
                    if (mb.mAwoken) mb.SendMessageByName("OnDestroy", null);
                }
                mb.StopAllCoroutines();
                Behaviours.Remove(mb);
            }
            c.OnRemoved();
            c.mDestroyed = true;
        }

        /// <summary>Called after a GameObject's own flag or its parent changed; sends OnEnable/OnDisable down the tree if its state flipped.</summary>
        internal static void HierarchyActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now != wasActive) SetActiveTree(go, now);
        }

        static void SetActiveTree(GameObject go, bool active)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.mDestroyed) continue;
                if (active) { if (go.activeInHierarchy) mb.Activate(); }
                else mb.Deactivate(true);
            }
            foreach (Transform child in go.transform.mChildren.ToArray())
                if (child.gameObject.mActiveSelf && !child.gameObject.mDestroyed) SetActiveTree(child.gameObject, active);
        }
    }
}
