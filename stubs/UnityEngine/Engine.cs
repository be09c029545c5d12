// Stand-in for the Unity engine: the player loop that the engine would run. It keeps the scene's
// root objects, runs the frames on a simulated clock (fixed frames of 1/30 s), delivers the
// messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy...), coroutines, Invoke calls and
// deferred destroys, and prints what the engine would log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace UnityStandIn
{
    public static class Engine
    {
        /// <summary>
        /// Unlike Unity, where each frame's time follows the real clock, every Step advances
        /// GameTime by this fixed 1/30 s times Time.timeScale, so Run(1) is always 30 frames
        /// however fast or slow the machine is.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<UnityEngine.Object> s_PendingDestroy = new List<UnityEngine.Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static string s_ProjectRoot;

        /// <summary>Called once a frame after the coroutines (the tween stand-in hooks in here).</summary>
        public static event Action Ticked;
        /// <summary>Called when the scene is cleared by Init.</summary>
        public static event Action Resetting;

        public static int FrameCount { get; private set; }
        public static float GameTime { get; private set; }
        public static bool InEndOfFrame { get; private set; }
        public static bool Paused { get; private set; }

        /// <summary>The checkout's root: the folder that holds Assets/ (found from the working folder or the program's).</summary>
        public static string ProjectRoot
        {
            get
            {
                if (s_ProjectRoot == null)
                    s_ProjectRoot = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory) ?? Directory.GetCurrentDirectory();
                return s_ProjectRoot;
            }
        }

        static string FindRoot(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets")) && Directory.Exists(Path.Combine(d.FullName, "stubs")))
                    return d.FullName;
            return null;
        }

        /// <summary>Starts a clean scene whose persistent data lives in the given folder.</summary>
        public static void Init(string persistentDataPath)
        {
            foreach (GameObject root in new List<GameObject>(s_Roots))
                DestroyNow(root);
            s_Roots.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            s_Operations.Clear();
            FrameCount = 0;
            GameTime = 0;
            Paused = false;
            Time.timeScale = 1f;
            Input.Clear();
            // Unity reports the device's actual network state; here it is reset to a local network
            // on every Init and changes only when something sets it.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Resetting?.Invoke();
            Directory.CreateDirectory(persistentDataPath);
            Application.s_PersistentDataPath = Path.GetFullPath(persistentDataPath);
            PlayerPrefs.Load();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            WaitForOperations();
            FrameCount++;
            if (Paused)
                return;
            GameTime += FrameTime * Time.timeScale;
            List<MonoBehaviour> live = LiveBehaviours();
            foreach (MonoBehaviour mb in live)
            {
                if (!mb.m_Started && IsRunning(mb))
                {
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in live)
                if (mb.m_Started && IsRunning(mb))
                    Send(mb, "Update");
            RunInvokes();
            RunCoroutines(false);
            Ticked?.Invoke();
            InEndOfFrame = true;
            RunCoroutines(true);
            InEndOfFrame = false;
            // Objects passed to Destroy are removed only after the end-of-frame coroutines have
            // run, whereas Unity removes them before rendering and so before WaitForEndOfFrame
            // resumes.
            foreach (UnityEngine.Object o in s_PendingDestroy.ToArray())
                DestroyNow(o);
            s_PendingDestroy.Clear();
            Input.EndFrame();
        }

        /// <summary>Runs the frames of the given number of simulated seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++)
                Step();
        }

        static bool IsRunning(MonoBehaviour mb) => !mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject root in s_Roots.ToArray())
                CollectLive(root, list);
            return list;
        }

        static void CollectLive(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.m_ActiveSelf || go.m_Destroyed)
                return;
            foreach (Component c in go.m_Components)
                if (c is MonoBehaviour mb && mb.enabled)
                    list.Add(mb);
            foreach (Transform child in go.transform.m_Children)
                CollectLive(child.gameObject, list);
        }

        static void WaitForOperations()
        {
            // Unlike Unity, where frames keep running while an AsyncOperation finishes in the
            // background, each Step first blocks on the real clock, sleeping 2 ms at a time up to
            // 30 s shared by all pending operations; any operation still unfinished then stays
            // listed and is waited on again next Step.
            DateTime limit = DateTime.UtcNow.AddSeconds(30);
            foreach (AsyncOperation op in s_Operations.ToArray())
                while (!op.isDone && DateTime.UtcNow < limit)
                    Thread.Sleep(2);
            s_Operations.RemoveAll(op => op.isDone);
        }

        // ---- scene roots ----

        internal static void AddRoot(GameObject go)
        {
            go.m_SceneRoot = true;
            if (!s_Roots.Contains(go))
                s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            s_Roots.Remove(go);
        }

        /// <summary>Puts a loaded object (a prefab or layout) into the scene as a root and wakes it.</summary>
        public static GameObject AddToScene(GameObject go)
        {
            AddRoot(go);
            Refresh(go);
            return go;
        }

        /// <summary>
        /// Finds an object by its path from a root, as Transform.Find takes it; a segment NAME#N is the
        /// N-th active object named NAME there, counted from 1 as Inject.Dump numbers them.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in Named(s_Roots, parts[0]))
            {
                GameObject go = root;
                for (int i = 1; go != null && i < parts.Length; i++)
                    go = Named(go.transform.m_Children.Select(t => t.gameObject), parts[i]).FirstOrDefault();
                if (go != null)
                    return go;
            }
            return null;
        }

        static IEnumerable<GameObject> Named(IEnumerable<GameObject> objects, string segment)
        {
            int hash = segment.LastIndexOf('#');
            if (hash > 0 && int.TryParse(segment.Substring(hash + 1), out int n))
                return objects.Where(g => g.m_ActiveSelf && g.name == segment.Substring(0, hash)).Skip(n - 1).Take(1);
            return objects.Where(g => g.name == segment);
        }

        // ---- activation and messages ----

        /// <summary>Delivers Awake/OnEnable or OnDisable to the object's behaviours after a change of state.</summary>
        internal static void Refresh(GameObject go, bool children = true)
        {
            bool on = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed)
                    continue;
                if (on)
                {
                    if (!mb.m_Awoken)
                    {
                        mb.m_Awoken = true;
                        Send(mb, "Awake");
                    }
                    if (mb.enabled && !mb.m_OnEnabled && !mb.m_Destroyed && go.activeInHierarchy)
                    {
                        mb.m_OnEnabled = true;
                        Send(mb, "OnEnable");
                    }
                    else if (!mb.enabled && mb.m_OnEnabled)
                    {
                        mb.m_OnEnabled = false;
                        Send(mb, "OnDisable");
                    }
                }
                else
                {
                    if (mb.m_OnEnabled)
                    {
                        mb.m_OnEnabled = false;
                        Send(mb, "OnDisable");
                    }
                    StopCoroutines(mb);
                }
            }
            if (children)
                foreach (Transform child in go.transform.m_Children.ToArray())
                    Refresh(child.gameObject);
        }

        /// <summary>Calls a message method by its exact name if the behaviour has one; an exception is logged.</summary>
        public static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, args.Length);
            if (m == null)
                return;
            try
            {
                m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (s_Methods.TryGetValue((type, name + "/" + argCount), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            s_Methods[(type, name + "/" + argCount)] = found;
            return found;
        }

        /// <summary>Sends a message to every running behaviour in the scene.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (IsRunning(mb))
                    Send(mb, message, args);
        }

        public static void SetPaused(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
            Paused = paused;
        }

        public static void SetFocus(bool focus)
        {
            Broadcast("OnApplicationFocus", focus);
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            co.Resume();
            return co;
        }

        static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
                if (co.m_Owner == owner)
                    co.Stop();
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy)
                    co.Stop();
                if (co.Ready(endOfFrame))
                    co.Resume();
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new Invocation { Owner = owner, Method = method, Due = GameTime + time, Repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (inv.Owner.m_Destroyed)
                {
                    s_Invokes.Remove(inv);
                    continue;
                }
                if (GameTime + 1e-4f < inv.Due)
                    continue;
                if (inv.Repeat > 0)
                    inv.Due += inv.Repeat;
                else
                    s_Invokes.Remove(inv);
                Send(inv.Owner, inv.Method);
            }
        }

        // ---- destroy ----

        internal static void DestroyLater(UnityEngine.Object obj)
        {
            if (!s_PendingDestroy.Contains(obj))
                s_PendingDestroy.Add(obj);
        }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (UnityEngine.Object.IsNull(obj))
                return;
            if (obj is GameObject go)
            {
                List<MonoBehaviour> all = new List<MonoBehaviour>();
                CollectAll(go, all);
                foreach (MonoBehaviour mb in all)
                {
                    StopCoroutines(mb);
                    if (mb.m_OnEnabled)
                    {
                        mb.m_OnEnabled = false;
                        Send(mb, "OnDisable");
                    }
                }
                foreach (MonoBehaviour mb in all)
                    if (mb.m_Awoken)
                        Send(mb, "OnDestroy");
                go.transform.Detach();
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.m_OnEnabled)
                    {
                        mb.m_OnEnabled = false;
                        Send(mb, "OnDisable");
                    }
                    if (mb.m_Awoken)
                        Send(mb, "OnDestroy");
                }
                c.gameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else
                obj.m_Destroyed = true;
        }

        static void CollectAll(GameObject go, List<MonoBehaviour> list)
        {
            foreach (Component c in go.m_Components)
                if (c is MonoBehaviour mb)
                    list.Add(mb);
            foreach (Transform child in go.transform.m_Children)
                CollectAll(child.gameObject, list);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
                c.m_Destroyed = true;
            foreach (Transform child in go.transform.m_Children)
                MarkDestroyed(child.gameObject);
        }

        /// <summary>Ends the run: every root is destroyed (OnDisable, then OnDestroy) and PlayerPrefs are saved.</summary>
        public static void Quit()
        {
            // Unity sends OnApplicationQuit to the behaviours before tearing the scene down; no
            // such message is sent here, and Quit only destroys the roots and saves PlayerPrefs.
            foreach (GameObject root in new List<GameObject>(s_Roots))
                DestroyNow(root);
            PlayerPrefs.Save();
        }
    }
}
