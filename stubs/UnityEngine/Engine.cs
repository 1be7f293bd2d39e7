// Stand-in for the Unity engine's player loop, headless: it keeps the scene roots, calls the
// MonoBehaviour messages in Unity's order (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable,
// OnDestroy, OnApplicationQuit), resumes coroutines and Invoke calls, destroys objects at the end of the
// frame and runs work handed to the main thread. The start (player/) and the tests drive it with Step.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal class PendingInvoke
        {
            public string Method;
            public float Due;
            public float Repeat;
        }

        private static readonly List<GameObject> Roots = new List<GameObject>();
        private static readonly List<(Object obj, float due)> DestroyQueue = new List<(Object, float)>();
        private static readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static List<Component> _loading;
        private static int _mainThreadId = -1;

        /// <summary>Seconds a frame advances the clock when Step is called without a value.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Runs every frame after the Update messages (the UniRx and Svelto stand-ins' frame loop).</summary>
        public static event Action AfterUpdate;

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == _mainThreadId;

        /// <summary>Makes the calling thread the main thread (the one that runs frames).</summary>
        public static void BecomeMainThread() => _mainThreadId = Thread.CurrentThread.ManagedThreadId;

        /// <summary>Hands an action to the main thread: it runs at the start of the next frame.</summary>
        public static void Post(Action action) => Posted.Enqueue(action);

        public static IEnumerable<GameObject> RootObjects => Roots.Where(r => !r.IsDestroyed).ToList();

        internal static void AddRoot(GameObject go)
        {
            if (!Roots.Contains(go)) Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) => Roots.Remove(go);

        internal static int RootIndex(GameObject go) => Roots.IndexOf(go);

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            var all = new List<GameObject>();
            foreach (var root in Roots.ToList()) Walk(root.transform, all);
            return all;
        }

        private static void Walk(Transform t, List<GameObject> all)
        {
            if (t.gameObject.IsDestroyed) return;
            all.Add(t.gameObject);
            foreach (var child in t.Children.ToList()) Walk(child, all);
        }

        public static string PathOf(GameObject go) =>
            go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        /// <summary>While a scene is built, new components wait: their empty serialized fields are
        /// filled and Awake/OnEnable run when the build ends, as after Unity's scene load.</summary>
        public static void BeginLoading() => _loading = new List<Component>();

        public static void EndLoading()
        {
            var created = _loading;
            _loading = null;
            foreach (var c in created) FieldFiller.Fill(c);
            foreach (var c in created.ToList())
            {
                if (c is Behaviour b && c.gameObject.activeInHierarchy) Activate(b);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (_loading != null)
            {
                _loading.Add(c);
                return;
            }
            FieldFiller.Fill(c);
            if (c is Behaviour b && c.gameObject.activeInHierarchy) Activate(b);
        }

        internal static void HierarchyActivationChanged(GameObject go, bool nowActive)
        {
            if (_loading != null || go.IsDestroyed) return;
            foreach (var c in go.Components.ToList())
            {
                if (!(c is Behaviour b) || c.IsDestroyed) continue;
                if (nowActive) Activate(b);
                else Deactivate(b, true);
            }
            foreach (var child in go.transform.Children.ToList())
            {
                if (child.gameObject.activeSelf) HierarchyActivationChanged(child.gameObject, nowActive);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (_loading != null || b.IsDestroyed || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Activate(b);
            else Deactivate(b, false);
        }

        private static void Activate(Behaviour b)
        {
            if (!b.Awoken)
            {
                b.Awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.Enabled && !b.IsDestroyed && b.gameObject.activeInHierarchy)
            {
                b.Enabled = true;
                Send(b, "OnEnable");
            }
        }

        private static void Deactivate(Behaviour b, bool stopCoroutines)
        {
            if (b.Enabled)
            {
                b.Enabled = false;
                Send(b, "OnDisable");
            }
            if (stopCoroutines && b is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        /// <summary>Calls a message method (any access level, inherited too) if the behaviour has one.</summary>
        public static void Send(Component c, string message)
        {
            var method = FindMessage(c.GetType(), message);
            if (method == null) return;
            try
            {
                // The return value is dropped. Unity runs a Start written as IEnumerator as a
                // coroutine, but here the body of such a method never runs, because an iterator's
                // body runs only when it is enumerated.
                method.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            lock (Messages)
            {
                if (Messages.TryGetValue((type, message), out var found)) return found;
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                }
                Messages[(type, message)] = found;
                return found;
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj.IsDestroyPending) return;
            obj.IsDestroyPending = t <= 0;
            DestroyQueue.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.gameObject.Components.Remove(c);
                    break;
                default:
                    obj.IsDestroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.IsDestroyed) return;
            foreach (var c in go.Components.ToList()) DestroyComponent(c);
            foreach (var child in go.transform.Children.ToList()) DestroyGameObject(child.gameObject);
            var parent = go.transform.parent;
            if (parent != null) parent.Children.Remove(go.transform);
            else RemoveRoot(go);
            go.IsDestroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.IsDestroyed) return;
            if (c is Behaviour b)
            {
                Deactivate(b, true);
                if (b.Awoken) Send(b, "OnDestroy");
                if (b is MonoBehaviour mb) mb.Invokes.Clear();
            }
            c.IsDestroyed = true;
        }

        /// <summary>Destroys every object but those kept by DontDestroyOnLoad (all of them when
        /// <paramref name="everything"/> is set), as a scene change does.</summary>
        public static void DestroyScene(bool everything)
        {
            foreach (var root in Roots.ToList())
            {
                if (everything || !root.KeepOnLoad) DestroyGameObject(root);
            }
            if (everything)
            {
                DestroyQueue.Clear();
                while (Posted.TryDequeue(out _)) { }
            }
        }

        /// <summary>Runs one frame; the clock advances by <paramref name="deltaTime"/> (default FrameTime).</summary>
        public static void Step(float? deltaTime = null)
        {
            BecomeMainThread();
            // Unity advances the clock by real elapsed time; here each frame moves it by the given
            // or fixed amount, so Time.time depends only on the Step calls.
            Time.Advance(deltaTime ?? FrameTime);
            Input.BeginFrame();
            while (Posted.TryDequeue(out var action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            var behaviours = ActiveBehaviours();
            foreach (var b in behaviours)
            {
                if (!b.Started && b.Enabled)
                {
                    b.Started = true;
                    Send(b, "Start");
                }
            }
            // This loop never sends FixedUpdate, whereas Unity calls it on a fixed timestep
            // alongside Update.
            foreach (var b in behaviours.Where(b => b.Enabled && b.Started)) Send(b, "Update");
            try
            {
                AfterUpdate?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            foreach (var mb in behaviours.OfType<MonoBehaviour>()) RunInvokes(mb);
            ResumeCoroutines(behaviours, false);
            foreach (var b in ActiveBehaviours().Where(b => b.Enabled && b.Started)) Send(b, "LateUpdate");
            // OnGUI is sent once per frame here; Unity calls it once for each GUI event, so
            // several times in a frame, for layout and repaint among others.
            foreach (var b in ActiveBehaviours().Where(b => b.Enabled && b.Started)) Send(b, "OnGUI");
            ResumeCoroutines(ActiveBehaviours(), true);

            foreach (var item in DestroyQueue.Where(d => d.due <= Time.time).ToList())
            {
                DestroyQueue.Remove(item);
                DestroyNow(item.obj);
            }
            SceneManagement.SceneManager.LoadPending();
            Input.EndFrame();
        }

        private static List<Behaviour> ActiveBehaviours() =>
            AllGameObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.Components.OfType<Behaviour>().ToList())
                .Where(b => !b.IsDestroyed).ToList();

        private static void RunInvokes(MonoBehaviour mb)
        {
            foreach (var invoke in mb.Invokes.Where(i => i.Due <= Time.time).ToList())
            {
                if (invoke.Repeat > 0) invoke.Due += invoke.Repeat;
                else mb.Invokes.Remove(invoke);
                if (!mb.IsDestroyed) Send(mb, invoke.Method);
            }
        }

        private static void ResumeCoroutines(List<Behaviour> behaviours, bool endOfFrame)
        {
            foreach (var mb in behaviours.OfType<MonoBehaviour>())
            {
                foreach (var co in mb.Routines.ToList())
                {
                    if (mb.IsDestroyed || !mb.gameObject.activeInHierarchy) break;
                    if (co.IsDone)
                    {
                        mb.Routines.Remove(co);
                        continue;
                    }
                    if (co.Ready(endOfFrame)) co.Advance();
                    if (co.IsDone) mb.Routines.Remove(co);
                }
            }
        }

        /// <summary>Ends the run as Unity does on quit: OnApplicationQuit, then every object is destroyed.</summary>
        public static void Quit()
        {
            foreach (var b in ActiveBehaviours()) Send(b, "OnApplicationQuit");
            DestroyScene(true);
        }
    }
}
