// Stand-in for the Svelto.Tasks library: runners that advance IEnumerator tasks, the standard schedulers
// (coroutineScheduler and lateScheduler on the engine's frame loop, multiThreadScheduler on a worker
// thread) and ThreadSafeRunOnSchedule, callable from any thread. Nested IEnumerators run to their end;
// WaitForSeconds, CustomYieldInstruction (WWW, WaitForSecondsRealtime), AsyncOperation and Coroutine are
// waited on; any other yielded value waits for the next frame (on the worker: the next pass).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Svelto.Tasks.Unity;
using UnityEngine;

namespace Svelto.Tasks
{
    public interface IRunner
    {
        /// <summary>Queues a task; it starts at the runner's next pass. Thread safe.</summary>
        void StartCoroutine(IEnumerator task);

        void StopAllCoroutines();
    }

    /// <summary>A runner on the frame loop that advances at most maxTasksPerFrame tasks each frame.</summary>
    public sealed class StaggeredMonoRunner : IRunner
    {
        private readonly ConcurrentQueue<IEnumerator> _pending = new ConcurrentQueue<IEnumerator>();
        private readonly List<Routine> _running = new List<Routine>();
        private readonly int _maxTasksPerFrame;

        public StaggeredMonoRunner(string name, int maxTasksPerFrame)
        {
            _maxTasksPerFrame = Math.Max(1, maxTasksPerFrame);
            Engine.AfterUpdate += Pump;
        }

        public void StartCoroutine(IEnumerator task) => _pending.Enqueue(task);

        /// <summary>Runs the task's first step at once when called on the main thread (as StartCoroutine
        /// does), else at the next frame.</summary>
        internal Routine StartNow(IEnumerator task)
        {
            var routine = new Routine(task, true);
            if (Engine.IsMainThread && !routine.Step()) return routine;
            lock (_running) _running.Add(routine);
            return routine;
        }

        public void StopAllCoroutines()
        {
            while (_pending.TryDequeue(out _)) { }
            lock (_running)
            {
                foreach (var routine in _running) routine.Stop();
                _running.Clear();
            }
        }

        private void Pump()
        {
            Routine[] now;
            lock (_running)
            {
                while (_pending.TryDequeue(out var task)) _running.Add(new Routine(task, true));
                now = _running.Take(_maxTasksPerFrame).ToArray();
            }
            foreach (var routine in now)
            {
                if (!routine.Step()) lock (_running) _running.Remove(routine);
            }
        }
    }

    public static class StandardSchedulers
    {
        public static IRunner coroutineScheduler { get; } = new StaggeredMonoRunner("StandardCoroutineRunner", int.MaxValue);

        public static IRunner lateScheduler { get; } = new StaggeredMonoRunner("StandardLateRunner", int.MaxValue);

        public static IRunner multiThreadScheduler { get; } = new MultiThreadRunner("StandardMultiThreadRunner");

        /// <summary>Drops every task of the standard schedulers; they stay usable.</summary>
        public static void StopSchedulers()
        {
            coroutineScheduler.StopAllCoroutines();
            lateScheduler.StopAllCoroutines();
            multiThreadScheduler.StopAllCoroutines();
        }
    }

    public static class TaskRunnerExtensions
    {
        public static void ThreadSafeRunOnSchedule(this IEnumerator task, IRunner runner) => runner.StartCoroutine(task);

        public static void ThreadSafeRunOnSchedule(this IEnumerable task, IRunner runner) => runner.StartCoroutine(task.GetEnumerator());
    }
}

namespace Svelto.Tasks.Unity
{
    /// <summary>One task's stack of IEnumerators and what its top waits for.</summary>
    internal sealed class Routine
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private readonly bool _onFrames;
        private volatile bool _stopped;
        private object _waitingFor;
        private float _until;
        private int _frame = -1;

        internal Routine(IEnumerator task, bool onFrames)
        {
            _stack.Push(task);
            _onFrames = onFrames;
        }

        internal void Stop() => _stopped = true;

        private float Now => _onFrames ? Time.time : Time.realtimeSinceStartup;

        private bool Ready()
        {
            if (_onFrames && Time.frameCount <= _frame) return false;
            switch (_waitingFor)
            {
                case WaitForSeconds _:
                    return Now >= _until;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine co:
                    return co.IsDone;
                default:
                    return true;
            }
        }

        /// <summary>Advances the task if what it waits for is over; false once it has ended.</summary>
        internal bool Step()
        {
            if (_stopped) return false;
            if (!Ready()) return true;
            while (_stack.Count > 0 && !_stopped)
            {
                var top = _stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        _stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _stack.Clear();
                    return false;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _waitingFor = current;
                _frame = Time.frameCount;
                if (current is WaitForSeconds wait) _until = Now + wait.Seconds;
                return true;
            }
            return false;
        }
    }

    /// <summary>A runner on its own background thread, advancing its tasks in turn.</summary>
    internal sealed class MultiThreadRunner : IRunner
    {
        private readonly ConcurrentQueue<IEnumerator> _pending = new ConcurrentQueue<IEnumerator>();
        private readonly AutoResetEvent _signal = new AutoResetEvent(false);
        private volatile bool _clear;

        internal MultiThreadRunner(string name)
        {
            new Thread(Loop) { IsBackground = true, Name = name }.Start();
        }

        public void StartCoroutine(IEnumerator task)
        {
            _pending.Enqueue(task);
            _signal.Set();
        }

        public void StopAllCoroutines()
        {
            while (_pending.TryDequeue(out _)) { }
            _clear = true;
            _signal.Set();
        }

        private void Loop()
        {
            var running = new List<Routine>();
            while (true)
            {
                if (_clear)
                {
                    _clear = false;
                    running.Clear();
                }
                while (_pending.TryDequeue(out var task)) running.Add(new Routine(task, false));
                if (running.Count == 0)
                {
                    _signal.WaitOne();
                    continue;
                }
                running.RemoveAll(routine => !routine.Step());
                if (running.Count > 0) Thread.Sleep(1);
            }
        }
    }
}
