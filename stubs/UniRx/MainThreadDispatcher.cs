// Stand-in for UniRx's MainThreadDispatcher and its main-thread scheduler, on the engine stand-in's frame
// loop: coroutines run on a hidden "MainThreadDispatcher" object kept across scenes; micro-coroutines are
// advanced once a frame after Update; scheduled work runs on the main thread in a later frame.
using System;
using System.Collections;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Svelto.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UniRx
{
    public static class MainThreadDispatcher
    {
        private sealed class Host : MonoBehaviour { }

        private static Host _host;

        internal static readonly StaggeredMonoRunner MicroCoroutines = new StaggeredMonoRunner("MicroCoroutines", int.MaxValue);

        /// <summary>Starts a coroutine on the dispatcher's object (from another thread: in the next frame,
        /// returning null).</summary>
        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!Engine.IsMainThread)
            {
                Engine.Post(() => StartCoroutine(routine));
                return null;
            }
            if (_host == null)
            {
                var go = new GameObject("MainThreadDispatcher");
                Object.DontDestroyOnLoad(go);
                _host = go.AddComponent<Host>();
            }
            return _host.StartCoroutine(routine);
        }

        /// <summary>Runs the routine's first step now (on the main thread), then one step each frame.</summary>
        public static void StartUpdateMicroCoroutine(IEnumerator routine) => MicroCoroutines.StartNow(routine);
    }

    /// <summary>Runs scheduled work on the main thread: posted to the next frame, or after the due time
    /// (real time) has passed.</summary>
    internal sealed class MainThreadScheduler : LocalScheduler
    {
        internal static readonly MainThreadScheduler Instance = new MainThreadScheduler();

        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var work = new SingleAssignmentDisposable();
            void Run()
            {
                if (!work.IsDisposed) work.Disposable = action(this, state);
            }
            if (dueTime <= TimeSpan.Zero) Engine.Post(Run);
            else Task.Delay(dueTime).ContinueWith(_ => Engine.Post(Run));
            return work;
        }
    }
}
