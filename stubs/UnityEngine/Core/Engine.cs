// The player loop of the engine stand-in: life cycle by reflection, coroutines, Destroy, scene loads, time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameTime = 1f / 60f;
        public static Action<string> SceneBuilder;
        public static List<string> BuildScenes = new List<string>();
        public static bool QuitRequested { get; private set; }
        public static int ExceptionCount { get; private set; }
        public static Exception LastException { get; private set; }
        public static bool LogExceptions = true;
        // Errors and exceptions logged through Debug (LogError, LogException), as Unity's console counts them.
        public static int ErrorCount { get; private set; }
        public static string LastError { get; private set; }

        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        // Behaviours enabled while Starts run; as in Unity they start (and first update) in the next frame.
        static readonly List<MonoBehaviour> nextFrameStarts = new List<MonoBehaviour>();
        static bool inStarts;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> sceneOps = new List<(string, LoadSceneMode, AsyncOperation)>();
        static bool quitNotified, needsCompact;

        static void Compact()
        {
            if (!needsCompact) return;
            needsCompact = false;
            live.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // ---------- host / test API ----------
        public static void Reset()
        {
            // Objects are only marked destroyed here; no OnDisable or OnDestroy is sent.
            foreach (var go in live) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            live.Clear(); behaviours.Clear(); startQueue.Clear(); nextFrameStarts.Clear(); inStarts = false; coroutines.Clear(); destroyQueue.Clear(); sceneOps.Clear();
            SceneManager.ClearEvents();
            SceneManager.Reset();
            Time.frame = 0; Time.scaledTime = Time.unscaledTimeValue = Time.fixedTimeValue = 0f;
            Time.scaledDelta = Time.unscaledDelta = 0f; Time.timeScale = 1f; Time.inFixedStep = false;
            QuitRequested = false; quitNotified = false;
            ExceptionCount = 0; LastException = null;
            ErrorCount = 0; LastError = null;
            Input.Reset();
            AssetLoader.Clear();
        }

        public static void RequestQuit() => QuitRequested = true;

        public static int RunFrames(int n)
        {
            int i = 0;
            for (; i < n && !QuitRequested; i++) Frame();
            return i;
        }

        public static void Frame()
        {
            Time.frame++;
            Input.NewFrame();
            Time.unscaledDelta = FrameTime;
            Time.scaledDelta = FrameTime * Time.timeScale;
            // Each frame lasts exactly FrameTime, scaled by timeScale, rather than measured wall
            // time as in Unity. Time stays at 0 through frame 1, so at 1/60 s per frame, frame 3
            // sees Time.time of about 0.033.
            if (Time.frame > 1) { Time.scaledTime += Time.scaledDelta; Time.unscaledTimeValue += Time.unscaledDelta; }

            ProcessSceneOps();
            Compact();
            startQueue.AddRange(nextFrameStarts);
            nextFrameStarts.Clear();
            RunStarts();
            // Unlike Unity, no maximumDeltaTime cap applies here, and the 1e-5 slack absorbs float
            // drift. With timeScale 2, each 1/60 s frame adds 1/30 s, so a fixedDeltaTime of 0.02
            // gives one step in frame 2 and two in frame 3.
            while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.scaledTime + 1e-5f)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    CallAll("FixedUpdate");
                    Rigidbody.Simulate(Time.fixedDeltaTime);
                    ResumeCoroutines(w => w is WaitForFixedUpdate);
                }
                finally { Time.inFixedStep = false; }
            }
            // Behaviours created during FixedUpdate get Start here, before their first Update in
            // the same frame.
            RunStarts();
            CallAll("Update");
            ResumeCoroutines(null);
            ProcessDestroys();
            CallAll("LateUpdate");
            ProcessDestroys();
            CallAll("OnGUI");
            ProcessDestroys();
            ResumeCoroutines(w => w is WaitForEndOfFrame);
            ProcessDestroys();
            if (QuitRequested && !quitNotified)
            {
                quitNotified = true;
                foreach (var mb in behaviours.ToArray()) if (!mb.destroyed) Call(mb, "OnApplicationQuit");
            }
        }

        /// <summary>
        /// Caught exceptions are counted here, apart from ErrorCount, and written to the error
        /// stream instead of a console. As in Unity, the loop goes on with the next call.
        /// </summary>
        public static void ReportException(Exception e, string context)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            ExceptionCount++;
            LastException = e;
            if (LogExceptions) Console.Error.WriteLine("[" + context + "] " + e);
        }

        internal static void ErrorLogged(string text)
        {
            ErrorCount++;
            LastError = text;
        }

        // ---------- registry ----------
        internal static void Register(GameObject go) => live.Add(go);

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            for (int i = 0; i < live.Count; i++)
                if (!live[i].destroyed && live[i].sceneData != null) yield return live[i];
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in LiveGameObjects().ToArray())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---------- life cycle ----------
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Message(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            methodCache[(type, name)] = m;
            return m;
        }

        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))) return m;
                }
            return null;
        }

        static object Call(Object target, string name)
        {
            var m = Message(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { ReportException(e, target.GetType().Name + "." + name); return null; }
        }

        internal static bool SendMessageTo(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name, arg);
            if (m == null) return false;
            try { m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null); }
            catch (Exception e) { ReportException(e, mb.GetType().Name + "." + name); }
            return true;
        }

        static void CallAll(string name)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.started || !mb.enabledFlag || Message(mb.GetType(), name) == null) continue;
                if (!mb.go.activeInHierarchy) continue;
                Call(mb, name);
            }
        }

        internal static void AwakeAsset(ScriptableObject so)
        {
            Call(so, "Awake");
            Call(so, "OnEnable");
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            if (mb.enabledFlag && !mb.onEnableCalled) { mb.onEnableCalled = true; Call(mb, "OnEnable"); QueueStart(mb); }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Call(mb, "OnDisable");
        }

        static void QueueStart(MonoBehaviour mb)
        {
            if (mb.started || mb.startQueued) return;
            mb.startQueued = true;
            (inStarts ? nextFrameStarts : startQueue).Add(mb);
        }

        static void RunStarts()
        {
            var batch = startQueue.ToArray();
            startQueue.Clear();
            inStarts = true;
            try
            {
                foreach (var mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e, "Start");
                }
            }
            finally { inStarts = false; }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                AwakeAndEnable(mb);
            }
        }

        // Makes a tree built outside any scene (a clone) live in the given scene and runs Awake/OnEnable.
        internal static void MakeLive(GameObject root, SceneData scene)
        {
            var all = root.transform.SelfAndDescendants().Select(t => t.gameObject).ToArray();
            foreach (var go in all) { go.sceneData = scene; live.Add(go); behaviours.AddRange(go.components.OfType<MonoBehaviour>()); }
            if (root.activeInHierarchy) Activated(root);
        }

        internal static void Activated(GameObject root)
        {
            foreach (var t in root.transform.SelfAndDescendants().ToArray())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.components.ToArray())
                    if (c is MonoBehaviour mb) AwakeAndEnable(mb);
            }
        }

        internal static void Deactivated(GameObject root)
        {
            foreach (var t in root.transform.SelfAndDescendants().ToArray())
                foreach (var c in t.gameObject.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        Disable(mb);
                        StopCoroutines(mb, co => true);
                    }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.go == null || !mb.go.IsLive || !mb.go.activeInHierarchy) return;
            if (mb.enabledFlag) AwakeAndEnable(mb);
            else Disable(mb);
        }

        // ---------- destroy ----------
        internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + Math.Max(0f, delay)));

        static void ProcessDestroys()
        {
            // Destroys queued without delay by OnDestroy handlers are taken in the same call, for
            // up to 100 rounds; anything still queued after that waits for the next destroy point.
            for (int guard = 0; guard < 100; guard++)
            {
                var due = destroyQueue.Where(d => d.time <= Time.time).ToList();
                if (due.Count == 0) break;
                destroyQueue.RemoveAll(d => d.time <= Time.time);
                foreach (var d in due) DestroyNow(d.obj);
            }
            Compact();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    {
                        var all = go.transform.SelfAndDescendants().ToArray();
                        if (go.IsLive)
                        {
                            foreach (var t in all)
                                foreach (var c in t.gameObject.components.ToArray())
                                    if (c is MonoBehaviour mb) { Disable(mb); StopCoroutines(mb, co => true); }
                            foreach (var t in all)
                                foreach (var c in t.gameObject.components.ToArray())
                                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                        }
                        go.transform.parentT?.children.Remove(go.transform);
                        go.transform.parentT = null;
                        foreach (var t in all)
                        {
                            t.gameObject.destroyed = true;
                            foreach (var c in t.gameObject.components) c.destroyed = true;
                            needsCompact = true;
                        }
                        break;
                    }
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    {
                        if (comp is MonoBehaviour mb)
                        {
                            if (comp.go != null && comp.go.IsLive)
                            {
                                Disable(mb); StopCoroutines(mb, co => true);
                                if (mb.awoken) Call(mb, "OnDestroy");
                            }
                            needsCompact = true;
                        }
                        comp.go?.components.Remove(comp);
                        comp.destroyed = true;
                        break;
                    }
                case ScriptableObject so:
                    Call(so, "OnDisable");
                    Call(so, "OnDestroy");
                    so.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName };
            co.Stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.Done)
            {
                var top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { ReportException(e, "coroutine " + co.Owner.GetType().Name + (co.MethodName != null ? "." + co.MethodName : "")); Finish(co); return; }
                if (co.Done) return;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.Stack.Push(nested); continue; }
                co.Waiting = y;
                co.LastStepFrame = Time.frame;
                if (y is WaitForSeconds w) co.WaitUntilTime = Time.time + w.Seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.Done = true;
            coroutines.Remove(co);
        }

        static void ResumeCoroutines(Func<object, bool> phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.Done) continue;
                if (co.Owner.destroyed) { Finish(co); continue; }
                var w = co.Waiting;
                bool ready;
                if (phase != null) ready = phase(w);
                else if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= co.WaitUntilTime && co.LastStepFrame < Time.frame;
                else if (w is AsyncOperation op) ready = op.isDone;
                else if (w is Coroutine other) ready = other.Done;
                else ready = co.LastStepFrame < Time.frame;
                if (ready) Step(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in coroutines.ToArray())
                if (co.Owner == (object)owner && match(co)) Finish(co);
        }

        // ---------- scenes ----------
        internal static void QueueSceneLoad(string name, LoadSceneMode mode, AsyncOperation op) => sceneOps.Add((name, mode, op));

        static void ProcessSceneOps()
        {
            foreach (var op in sceneOps.ToArray())
            {
                // Unlike Unity's loading over several frames, a queued load completes at the start
                // of the next Frame, before any Start or Update. If allowSceneActivation is false,
                // progress is held at 0.9, as Unity does.
                op.op.progressValue = 0.9f;
                if (!op.op.allowSceneActivation) continue;
                sceneOps.Remove(op);
                LoadSceneNow(op.name, op.mode);
                op.op.Complete();
            }
        }

        // Loads a scene at once (the host may call it to start; the game's loads go through SceneManager and run on the next frame).
        public static void LoadSceneNow(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var data = SceneManager.BeginLoad(name, mode);
            try { SceneBuilder?.Invoke(name); }
            catch (Exception e) { ReportException(e, "SceneBuilder " + name); }
            try { SceneManager.EndLoad(data, mode); }
            catch (Exception e) { ReportException(e, "sceneLoaded " + name); }
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy) SendMessageTo(mb, "OnLevelWasLoaded", data.buildIndex);
        }
    }
}
