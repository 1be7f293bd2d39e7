// Stand-in for UniRx's Observable (the factories and operators the code calls), its Subscribe overloads,
// EventPattern and ToYieldInstruction. Observables are System.IObservable<T>; standard operators are handed
// on to System.Reactive. Frame-based ones (EveryUpdate, TimerFrame, micro-coroutines) run on the engine
// stand-in's frame loop; ObserveOnMainThread and Delay deliver on the main thread in a later frame.
// Subscribe without an error handler rethrows errors on the main thread and logs them on other threads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);

        public static IObservable<T> Return<T>(T value) => Rx.Return(value);

        /// <summary>Runs the function on a worker thread.</summary>
        public static IObservable<T> Start<T>(Func<T> function) => Rx.Start(function);

        public static IObservable<IList<T>> Zip<T>(params IObservable<T>[] sources) => Rx.Zip(sources);

        /// <summary>One value when every source has completed.</summary>
        public static IObservable<Unit> WhenAll(IEnumerable<IObservable<Unit>> sources) =>
            Rx.Select(Rx.LastOrDefaultAsync(Rx.Merge(sources)), _ => Unit.Default);

        public static IObservable<EventPattern<TEventArgs>> FromEventPattern<TDelegate, TEventArgs>(
            Func<EventHandler<TEventArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler) =>
            Rx.Create<EventPattern<TEventArgs>>(observer =>
            {
                var handler = conversion((sender, e) => observer.OnNext(new EventPattern<TEventArgs>(sender, e)));
                addHandler(handler);
                return Disposable.Create(() => removeHandler(handler));
            });

        /// <summary>Runs the coroutine as a micro-coroutine for each subscriber; disposing stops it.</summary>
        public static IObservable<T> FromMicroCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine) =>
            Rx.Create<T>(observer => Disposable.Create(MainThreadDispatcher.MicroCoroutines.StartNow(coroutine(observer)).Stop));

        /// <summary>The frame count, each frame from the next one on.</summary>
        public static IObservable<long> EveryUpdate() => FromMicroCoroutine<long>(EveryFrame);

        /// <summary>One value (0) after the given number of frames.</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount) =>
            FromMicroCoroutine<long>(observer => AfterFrames(observer, dueTimeFrameCount));

        private static IEnumerator EveryFrame(IObserver<long> observer)
        {
            while (true)
            {
                yield return null;
                observer.OnNext(Time.frameCount);
            }
        }

        private static IEnumerator AfterFrames(IObserver<long> observer, int frames)
        {
            for (var i = 0; i < frames; i++) yield return null;
            observer.OnNext(0);
            observer.OnCompleted();
        }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) =>
            Rx.Select(source, selector);

        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector) =>
            Rx.SelectMany(source, selector);

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) =>
            Rx.TakeUntil(source, other);

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);

        /// <summary>Resubscribes each time the source completes.</summary>
        public static IObservable<T> Repeat<T>(this IObservable<T> source) => Rx.Repeat<T>(source);

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Rx.Delay(source, dueTime, MainThreadScheduler.Instance);

        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) =>
            Rx.ObserveOn(source, MainThreadScheduler.Instance);

        /// <summary>Completes when the target's GameObject is disabled or destroyed.</summary>
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target) =>
            target == null ? Rx.Empty<T>() : Rx.TakeUntil(source, LifetimeTrigger.Of(target.gameObject).Disabled);

        /// <summary>Completes when the target's GameObject is destroyed.</summary>
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target) =>
            target == null ? Rx.Empty<T>() : Rx.TakeUntil(source, LifetimeTrigger.Of(target.gameObject).Destroyed);

        /// <summary>Resubscribes each time the source completes, until the target is destroyed. A source
        /// that completes while being subscribed ends the sequence instead of repeating without end.</summary>
        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, Component target) =>
            Rx.Create<T>(observer =>
            {
                var current = new SerialDisposable();
                void Next()
                {
                    bool subscribing = true, endedAtOnce = false;
                    current.Disposable = source.Subscribe(observer.OnNext, observer.OnError, () =>
                    {
                        if (subscribing) endedAtOnce = true;
                        else if (target != null) Next();
                        else observer.OnCompleted();
                    });
                    subscribing = false;
                    if (endedAtOnce) observer.OnCompleted();
                }
                Next();
                return current;
            }).TakeUntilDestroy(target);

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source) =>
            new ObservableYieldInstruction<T>(source);
    }

    public static class ObservableExtensions
    {
        private static readonly Action<Exception> Rethrow = e =>
        {
            if (Engine.IsMainThread) ExceptionDispatchInfo.Capture(e).Throw();
            Debug.LogException(e);
        };

        private static readonly Action Nothing = () => { };

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(onNext, Rethrow, Nothing);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) =>
            source.Subscribe(onNext, onError, Nothing);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) =>
            source.Subscribe(System.Reactive.Observer.Create(onNext, onError, onCompleted));
    }

    public class EventPattern<TEventArgs>
    {
        public EventPattern(object sender, TEventArgs e)
        {
            Sender = sender;
            EventArgs = e;
        }

        public object Sender { get; }

        public TEventArgs EventArgs { get; }
    }

    /// <summary>Waits until the observable completes or fails; keeps its last value.</summary>
    public sealed class ObservableYieldInstruction<T> : CustomYieldInstruction
    {
        private volatile bool _done;

        internal ObservableYieldInstruction(IObservable<T> source)
        {
            source.Subscribe(value =>
            {
                Result = value;
                HasResult = true;
            }, e =>
            {
                Error = e;
                _done = true;
            }, () => _done = true);
        }

        public override bool keepWaiting => !_done;

        public bool IsDone => _done;

        public bool HasResult { get; private set; }

        public T Result { get; private set; }

        public bool HasError => Error != null;

        public Exception Error { get; private set; }

        /// <summary>Always false: no cancellation token is taken.</summary>
        public bool IsCanceled => false;
    }
}
