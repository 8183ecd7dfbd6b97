// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// the player loop (stand-in-only EngineLoop, driven by the host and the tests) and Time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly HashSet<Component> components = new HashSet<Component>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly HashSet<Animation> animations = new HashSet<Animation>(); // those with states
        private static readonly List<Camera> cameras = new List<Camera>();
        private static readonly HashSet<Collider> colliders = new HashSet<Collider>();
        private static readonly List<KeyValuePair<MonoBehaviour, System.Collections.IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, System.Collections.IEnumerator>>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();

        public static int LevelToLoad = -1;
        public static bool QuitRequested;

        internal static void Register(GameObject go) => gameObjects.Add(go);
        internal static void Register(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour b) behaviours.Add(b);
            else if (c is Camera cam) cameras.Add(cam);
            else if (c is Collider col) colliders.Add(col);
        }

        // Only animations that have states need advancing each frame.
        internal static void Animating(Animation a)
        {
            if (!a.destroyed) animations.Add(a);
        }

        private static void Unregister(Component c)
        {
            components.Remove(c);
            if (c is MonoBehaviour b) behaviours.Remove(b);
            else if (c is Animation a) animations.Remove(a);
            else if (c is Camera cam) cameras.Remove(cam);
            else if (c is Collider col) colliders.Remove(col);
        }
        // Live views: callers must not create or destroy while iterating.
        internal static IReadOnlyList<GameObject> AllGameObjects() => gameObjects;
        internal static IReadOnlyCollection<Component> AllComponents() => components;
        internal static IReadOnlyCollection<Collider> AllColliders() => colliders;

        internal static void Resume(MonoBehaviour b, System.Collections.IEnumerator routine) => coroutines.Add(new KeyValuePair<MonoBehaviour, System.Collections.IEnumerator>(b, routine));

        // One frame: input edges, time, Start (once), Update, LateUpdate, rendering, OnGUI, the coroutines, then the deferred Destroys.
        public static void Step()
        {
            Input.BeginFrame();
            Time.Advance();
            var behaviours = EngineLoop.behaviours.ToArray();
            foreach (var b in behaviours)
            {
                if (b.started || !Runs(b)) continue;
                b.started = true;
                Send(b, "Start");
            }
            // Unlike Unity's loop, no FixedUpdate or physics step runs here between Start and
            // Update.
            foreach (var b in behaviours)
                if (b.started && Runs(b)) Send(b, "Update");
            AdvanceAnimations();
            foreach (var b in behaviours)
                if (b.started && Runs(b)) Send(b, "LateUpdate");
            foreach (var cam in cameras.ToArray())
            {
                if (!Runs(cam)) continue;
                SendToObject(cam.gameObject, "OnPreRender");
                SendToObject(cam.gameObject, "OnPostRender");
            }
            GUI.BeginFrame();
            foreach (var b in behaviours)
            {
                if (!b.started || !Runs(b)) continue;
                GUI.BeginBehaviour();
                Send(b, "OnGUI");
            }
            var waiting = coroutines.ToArray();
            coroutines.Clear();
            // Each waiting coroutine moves on once per frame, after OnGUI, whatever it yielded.
            // Unity resumes a coroutine that yielded null after Update, and one that yielded a
            // wait such as WaitForSeconds only when that wait is over, so a timed wait lasts a
            // single frame here.
            foreach (var c in waiting)
            {
                try
                {
                    if (!c.Key.destroyed && c.Value.MoveNext()) Resume(c.Key, c.Value);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.GetType().Name + ": " + e.Message + " (in a coroutine of " + c.Key.GetType().Name + ")\n" + e.StackTrace);
                }
            }
            ProcessDestroys(false);
        }

        // Legacy animations are evaluated after Update, as in Unity.
        private static void AdvanceAnimations()
        {
            foreach (var a in animations.ToArray())
                if (Runs(a)) a.Advance(Time.deltaTime);
        }

        // A prefab registered with Resources.Add leaves the scene: no frames, not found; Instantiate copies it.
        internal static void MakeAsset(GameObject go)
        {
            foreach (var g in go.SelfAndDescendants(true).ToList())
            {
                gameObjects.Remove(g);
                foreach (var c in g.components) Unregister(c);
            }
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        // Destroys every object and clears the engine's state (between tests, and for Application.LoadLevel).
        public static void Reset()
        {
            // the whole scene goes at once (one by one is quadratic in a town's tens of thousands of objects)
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed) Send(b, "OnDestroy");
            foreach (var c in components) c.destroyed = true;
            foreach (var go in gameObjects) go.destroyed = true;
            gameObjects.Clear();
            components.Clear();
            behaviours.Clear();
            animations.Clear();
            cameras.Clear();
            colliders.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            GUI.Reset();
            Camera.ResetMain();
            LevelToLoad = -1;
            QuitRequested = false;
        }

        public static void SendMessageToAll(string method, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.gameObject.activeInHierarchy) Send(b, method, args);
        }

        private static bool Runs(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void SendToObject(GameObject go, string method, params object[] args)
        {
            foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
                if (Runs(c)) Send(c, method, args);
        }

        // Finds the message by name on the script's type (private and inherited too) and calls it;
        // an exception is logged and the loop goes on, as Unity does.
        internal static bool Send(Component target, string method, params object[] args)
        {
            args = args ?? new object[0];
            var m = FindMessage(target.GetType(), method, args.Length);
            if (m == null && args.Length > 0) m = FindMessage(target.GetType(), method, 0);
            if (m == null) return false;
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                var inner = e.InnerException ?? e;
                Debug.LogError(inner.GetType().Name + ": " + inner.Message + " (in " + target.GetType().Name + "." + method + ")\n" + inner.StackTrace);
            }
            return true;
        }

        private static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            lock (messageCache)
            {
                if (messageCache.TryGetValue(key, out var cached)) return cached;
                MethodInfo found = null;
                for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
                messageCache[key] = found;
                return found;
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Mathf.Max(0f, delay)));
        }

        private static void ProcessDestroys(bool all)
        {
            var due = pendingDestroys.Where(p => all || p.Value <= Time.time + 1e-6f).ToList();
            foreach (var p in due) pendingDestroys.Remove(p);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                    DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList())
                    DestroyComponent(c);
                go.transform.SetParentRaw(null);
                go.destroyed = true;
                int index = gameObjects.FindLastIndex(g => ReferenceEquals(g, go)); // not Equals: Unity's null test, slow
                if (index >= 0) gameObjects.RemoveAt(index);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.RemoveComponent(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb) Send(mb, "OnDestroy");
            c.destroyed = true;
            Unregister(c);
        }
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static float _time;
        private static float _deltaTime;
        private static int _frameCount;

        public static float time => _time;
        public static float deltaTime => _deltaTime > 0f ? _deltaTime : Step;
        /// <summary>
        /// Unity smooths this value over recent frames; here it is always the same value as
        /// deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static int frameCount => _frameCount;
        /// <summary>
        /// The stopwatch starts with the Time class's static setup, not with the application as in
        /// Unity, and Reset does not restart it.
        /// </summary>
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        private static float Step => Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f;

        internal static void Advance()
        {
            // Each frame adds a fixed step instead of the measured frame time that Unity uses.
            // With targetFrameRate 60 the step is 1/60, about 0.0167 s, and with no positive
            // target it is 1/30 s, so time reaches 1 s after 30 Steps.
            _deltaTime = Step;
            _time += _deltaTime;
            _frameCount++;
        }

        internal static void Reset()
        {
            _time = 0f;
            _deltaTime = 0f;
            _frameCount = 0;
        }
    }
}
