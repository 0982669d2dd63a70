// The player loop of the engine stand-in (not a Unity name): scene/prefab registration, frames, messages, coroutines, Invoke, Destroy; plus Time and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        internal static int s_AssetDepth;
        internal static int s_DeferDepth;
        internal static bool s_InFrame;
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static int s_FrameCount;
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        private static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> s_TimedDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
        private static string s_PendingScene;
        private static bool s_Loading;
        private static double s_FixedAccumulator;
        internal static Scene s_ActiveScene;

        /// <summary>
        /// Each Frame advances the clocks by exactly this step, 1/60 s, so Run(1) is 60 frames
        /// whatever the wall clock does; Unity measures the real time between frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>Application.OpenURL appends here (and logs "OpenURL: url").</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();

        /// <summary>Exceptions thrown by game code inside messages, coroutines and loop events (logged, then the loop goes on, as in Unity).</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        /// <summary>Once per frame, after coroutines and before LateUpdate: (scaled delta, unscaled delta).</summary>
        public static event Action<float, float> Tick;

        /// <summary>Once per fixed step, after physics: fixedDeltaTime.</summary>
        public static event Action<float> FixedTick;

        public static int FrameCount => s_FrameCount;

        public static void RegisterScene(string name, Action build) => s_Scenes[name] = build;

        public static void RegisterPrefab(string resourcePath, Func<GameObject> build)
        {
            s_PrefabBuilders[NormalizePath(resourcePath)] = build;
            s_Prefabs.Remove(NormalizePath(resourcePath));
        }

        /// <summary>Builds a template outside the scene: no messages, not found by Find*, not destroyed by scene loads.</summary>
        public static GameObject CreatePrefab(Func<GameObject> build)
        {
            s_AssetDepth++;
            try
            {
                return build();
            }
            finally
            {
                s_AssetDepth--;
            }
        }

        internal static GameObject GetPrefab(string path)
        {
            path = NormalizePath(path);
            if (!s_Prefabs.TryGetValue(path, out GameObject prefab) && s_PrefabBuilders.TryGetValue(path, out Func<GameObject> build))
            {
                s_Prefabs[path] = prefab = CreatePrefab(build);
            }
            return prefab;
        }

        internal static string NormalizePath(string path) => path.Replace('\\', '/').Trim('/');

        /// <summary>GetKeyDown(key) answers true during the next frame.</summary>
        public static void PressKey(KeyCode key) => s_PendingKeys.Add(key);

        /// <summary>Input.GetAxis(name) answers this value until changed.</summary>
        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;

        /// <summary>Sends OnApplicationPause(paused) to every live MonoBehaviour on an active object.</summary>
        public static void SetApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (!b.m_Destroyed && b.gameObject.activeInHierarchy)
                {
                    Send(b, "OnApplicationPause", paused, true);
                }
            }
        }

        public static void Run(float seconds)
        {
            double end = s_UnscaledTime + seconds - 1e-6;
            while (s_UnscaledTime < end)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            s_InFrame = true;
            try
            {
                s_FrameCount++;
                Time.unscaledDeltaTime = FrameTime;
                float delta = FrameTime * Time.timeScale;
                Time.deltaTime = delta;
                s_Time += delta;
                s_UnscaledTime += FrameTime;
                s_KeysDown.Clear();
                s_KeysDown.UnionWith(s_PendingKeys);
                s_PendingKeys.Clear();

                RunStarts();
                s_FixedAccumulator += delta;
                // There is no maximumDeltaTime cap on catch-up here: with timeScale 10 a frame
                // adds about 0.1667 s, which runs eight 0.02 s steps and carries about 0.0067 s
                // into the next frame, while Unity limits how much time one frame may catch up.
                while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Broadcast("FixedUpdate");
                    Physics2D.Step(Time.fixedDeltaTime);
                    foreach (Coroutine c in s_Coroutines.ToArray())
                    {
                        if (c.m_FixedWait && !c.m_Done)
                        {
                            Step(c);
                        }
                    }
                    Raise(FixedTick, Time.fixedDeltaTime);
                    RunStarts();
                }
                Time.deltaTime = delta;

                RunStarts();
                Broadcast("Update");
                RunInvokes();
                foreach (Coroutine c in s_Coroutines.ToArray())
                {
                    if (!c.m_Done && !c.m_FixedWait && c.m_LastStep != s_FrameCount && (c.m_Wait == null || c.m_Wait()))
                    {
                        Step(c);
                    }
                }
                s_Coroutines.RemoveAll(c => c.m_Done);
                Raise(Tick, Time.deltaTime, Time.unscaledDeltaTime);
                Broadcast("LateUpdate");
                EndOfFrame();
            }
            finally
            {
                s_InFrame = false;
                s_KeysDown.Clear();
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_StartQueue.Clear();
            s_DestroyQueue.Clear();
            s_TimedDestroys.Clear();
            s_PendingKeys.Clear();
            s_KeysDown.Clear();
            s_Axes.Clear();
            s_PendingScene = null;
            s_DeferDepth = 0;
            s_Loading = false;
            s_Time = s_UnscaledTime = s_FixedAccumulator = 0;
            s_FrameCount = 0;
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            s_ActiveScene = default;
            OpenedUrls.Clear();
            Exceptions.Clear();
            PlayerPrefs.Reload();
        }

        // ---- scenes

        internal static void LoadScene(string name)
        {
            if (!s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            if (s_InFrame || s_Loading)
            {
                s_PendingScene = name;
            }
            else
            {
                DoLoadScene(name);
            }
        }

        private static void DoLoadScene(string name)
        {
            s_Loading = true;
            try
            {
                LoadSceneNow(name);
            }
            finally
            {
                s_Loading = false;
            }
        }

        // A load asked for while this runs (from the builder or an Awake) waits for the end of the next frame, as in Unity.
        private static void LoadSceneNow(string name)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.transform.m_Parent == null && !go.m_DontDestroy)
                {
                    DestroyNow(go);
                }
            }
            Scene old = s_ActiveScene;
            s_ActiveScene = new Scene(name);
            s_DeferDepth++;
            try
            {
                s_Scenes[name]();
            }
            finally
            {
                s_DeferDepth--;
            }
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.transform.m_Parent == null)
                {
                    RefreshTree(go);
                }
            }
            SceneManager.RaiseActiveSceneChanged(old, s_ActiveScene);
        }

        // ---- life cycle

        // Brings one behaviour's Awake / OnEnable / OnDisable up to date with its enabled flag and its object's activity.
        internal static void Refresh(MonoBehaviour b)
        {
            GameObject go = b.gameObject;
            if (b.m_Destroyed || go.m_Asset || s_DeferDepth > 0)
            {
                return;
            }
            if (!go.activeInHierarchy)
            {
                StopCoroutines(b);
                if (b.m_On)
                {
                    b.m_On = false;
                    Send(b, "OnDisable");
                }
                return;
            }
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            bool on = b.m_Enabled && go.activeInHierarchy && !b.m_Destroyed;
            if (on && !b.m_On)
            {
                b.m_On = true;
                if (!b.m_Started && !b.m_StartQueued)
                {
                    b.m_StartQueued = true;
                    s_StartQueue.Add(b);
                }
                Send(b, "OnEnable");
            }
            else if (!on && b.m_On)
            {
                b.m_On = false;
                Send(b, "OnDisable");
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.m_Asset || s_DeferDepth > 0)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    Refresh(b);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        private static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                MonoBehaviour[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    b.m_StartQueued = false;
                    if (b.m_Destroyed || b.m_Started)
                    {
                        continue;
                    }
                    if (!b.m_On)
                    {
                        continue;
                    }
                    b.m_Started = true;
                    Send(b, "Start");
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_On && b.m_Started && !b.m_Destroyed)
                {
                    Send(b, message);
                }
            }
        }

        // ---- destroy

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null)
            {
                return;
            }
            if ((obj as GameObject ?? (obj as Component)?.gameObject)?.m_Asset == true)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss (" + obj.name + ").");
                return;
            }
            if (t > 0f)
            {
                s_TimedDestroys.Add(new KeyValuePair<Object, double>(obj, s_Time + t));
            }
            else
            {
                s_DestroyQueue.Add(obj);
            }
        }

        private static void EndOfFrame()
        {
            for (int i = s_TimedDestroys.Count - 1; i >= 0; i--)
            {
                if (s_Time >= s_TimedDestroys[i].Value - 1e-6)
                {
                    s_DestroyQueue.Add(s_TimedDestroys[i].Key);
                    s_TimedDestroys.RemoveAt(i);
                }
            }
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                s_InFrame = false;
                DoLoadScene(scene);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour b && b.m_On)
                        {
                            b.m_On = false;
                            Send(b, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        Kill(c);
                    }
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
                go.transform.m_Parent?.m_Children.Remove(go.transform);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
                    return;
                }
                if (comp is MonoBehaviour b && b.m_On)
                {
                    b.m_On = false;
                    Send(b, "OnDisable");
                }
                Kill(comp);
                comp.gameObject.m_Components.Remove(comp);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.m_Children)
            {
                CollectTree(child.gameObject, tree);
            }
        }

        private static void Kill(Component c)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            if (c is MonoBehaviour b)
            {
                if (b.m_Awoken)
                {
                    Send(b, "OnDestroy");
                }
                StopCoroutines(b);
                s_Invokes.RemoveAll(i => i.Owner == b);
                s_Behaviours.Remove(b);
            }
            c.m_Destroyed = true;
        }

        // ---- messages

        private static MethodInfo[] Methods(Type type, string name)
        {
            if (!s_Methods.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters
                            && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
                        {
                            list.Add(m);
                        }
                    }
                }
                s_Methods[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        /// <summary>Calls the named method (0 or 1 parameter, any visibility) on one component; false when it has none.</summary>
        internal static bool Send(Component target, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo best = null;
            int bestScore = 0;
            foreach (MethodInfo m in Methods(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                int score = ps.Length == 0 ? (hasArg ? 1 : 2)
                    : arg == null || ps[0].ParameterType.IsInstanceOfType(arg) ? (hasArg ? 2 : 1) : 0;
                if (score > bestScore)
                {
                    best = m;
                    bestScore = score;
                }
            }
            if (best == null)
            {
                return false;
            }
            object[] args = null;
            if (best.GetParameters().Length == 1)
            {
                Type pt = best.GetParameters()[0].ParameterType;
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                object result = best.Invoke(target, args);
                // Any message whose method returns an IEnumerator, Update included, is started as
                // a coroutine here; Unity does this only for messages that may be coroutines, such
                // as Start.
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal static void SendToObjects(IEnumerable<GameObject> targets, string name, object arg, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets)
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour && !c.m_Destroyed)
                    {
                        received |= Send(c, name, arg, arg != null);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Console.Out.WriteLine("EXCEPTION: " + e);
        }

        // Each handler on its own, so one that throws does not starve the rest.
        private static void Raise(Delegate handlers, params object[] args)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Delegate d in handlers.GetInvocationList())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    LogException(e.InnerException ?? e);
                }
            }
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.m_Destroyed || owner.gameObject.m_Asset || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if (c.m_Owner == owner)
                {
                    c.m_Done = true;
                }
            }
        }

        // Runs the coroutine until its next wait; nested IEnumerators (custom yield instructions included) run in place.
        private static void Step(Coroutine c)
        {
            c.m_Wait = null;
            c.m_FixedWait = false;
            c.m_LastStep = s_FrameCount;
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        double until = s_Time + w.m_Seconds;
                        c.m_Wait = () => s_Time >= until - 1e-6;
                        return;
                    case WaitForFixedUpdate _:
                        c.m_FixedWait = true;
                        return;
                    case Coroutine other:
                        if (other.m_Done)
                        {
                            continue;
                        }
                        other.m_Waiters.Add(c);
                        c.m_Wait = () => false;
                        return;
                    case AsyncOperation op:
                        c.m_Wait = () => op.isDone;
                        return;
                    case IEnumerator nested:
                        c.m_Stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            c.m_Done = true;
            foreach (Coroutine waiter in c.m_Waiters)
            {
                if (!waiter.m_Done)
                {
                    Step(waiter);
                }
            }
            c.m_Waiters.Clear();
        }

        // ---- Invoke / InvokeRepeating

        internal sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Next;
            public float Rate;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Next = s_Time + time, Rate = rate });
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry i in s_Invokes.ToArray())
            {
                if (s_Time < i.Next - 1e-6 || !s_Invokes.Contains(i))
                {
                    continue;
                }
                if (i.Rate > 0f)
                {
                    i.Next += i.Rate;
                }
                else
                {
                    s_Invokes.Remove(i);
                }
                if (!i.Owner.m_Destroyed && !Send(i.Owner, i.Method))
                {
                    Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
                }
            }
        }
    }

    public class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => (float)Engine.s_Time;
        public static float unscaledTime => (float)Engine.s_UnscaledTime;
        /// <summary>
        /// Reads the simulated unscaled clock, which moves only inside Frame, unlike Unity, where
        /// it follows the real clock even while no frame runs.
        /// </summary>
        public static float realtimeSinceStartup => (float)Engine.s_UnscaledTime;
        public static int frameCount => Engine.s_FrameCount;
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal Func<bool> m_Wait;
        internal bool m_FixedWait;
        internal bool m_Done;
        internal int m_LastStep;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double m_Until;

        public WaitForSecondsRealtime(float time)
        {
            // The deadline is taken on the simulated unscaled clock, so a wait of 0.5 s ends after
            // 30 frames of 1/60 s no matter how long they take in real time; Unity waits on
            // realtimeSinceStartup.
            m_Until = Engine.s_UnscaledTime + time;
        }

        public override bool keepWaiting => Engine.s_UnscaledTime < m_Until - 1e-6;
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// The operation counts as done from the next frame on, so progress jumps from 0 to 1 in
        /// one frame, unlike Unity, where it rises as the work is actually carried out.
        /// </summary>
        internal int m_DoneFrame = Engine.s_FrameCount + 1;

        public bool isDone => Engine.s_FrameCount >= m_DoneFrame;

        public float progress => isDone ? 1f : 0f;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset => m_Asset;
    }
}
