// Stand-in for UniRx's Disposable, CompositeDisposable and AddTo: a subscription added to a GameObject or
// Component is disposed when that object is destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RxDisposable = System.Reactive.Disposables.Disposable;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = RxDisposable.Empty;

        public static IDisposable Create(Action dispose) => RxDisposable.Create(dispose);
    }

    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        private readonly System.Reactive.Disposables.CompositeDisposable _inner = new System.Reactive.Disposables.CompositeDisposable();

        public int Count => _inner.Count;
        public bool IsReadOnly => false;
        public bool IsDisposed => _inner.IsDisposed;
        public void Add(IDisposable item) => _inner.Add(item);
        public bool Remove(IDisposable item) => _inner.Remove(item);
        public void Clear() => _inner.Clear();
        public bool Contains(IDisposable item) => _inner.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => _inner.CopyTo(array, arrayIndex);
        public IEnumerator<IDisposable> GetEnumerator() => _inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() => _inner.Dispose();
    }

    public static class DisposableExtensions
    {
        /// <summary>
        /// A null container throws NullReferenceException at the Add call, and a null disposable is
        /// simply added, unlike UniRx, which throws ArgumentNullException for either one.
        /// </summary>
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null) disposable.Dispose();
            else LifetimeTrigger.Of(gameObject).Destroyed.Subscribe(_ => disposable.Dispose());
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable =>
            AddTo(disposable, component == null ? null : component.gameObject);
    }

    /// <summary>A hidden component that tells when its GameObject is disabled or destroyed.</summary>
    internal sealed class LifetimeTrigger : MonoBehaviour
    {
        private readonly System.Reactive.Subjects.Subject<Unit> _disabled = new System.Reactive.Subjects.Subject<Unit>();
        private readonly System.Reactive.Subjects.AsyncSubject<Unit> _destroyed = new System.Reactive.Subjects.AsyncSubject<Unit>();

        internal IObservable<Unit> Disabled => _disabled;

        /// <summary>Emits once on destruction (at once for later subscribers).</summary>
        internal IObservable<Unit> Destroyed => _destroyed;

        internal static LifetimeTrigger Of(GameObject gameObject)
        {
            var trigger = gameObject.GetComponent<LifetimeTrigger>();
            if (trigger != null) return trigger;
            trigger = gameObject.AddComponent<LifetimeTrigger>();
            trigger.Awoken = true; // so OnDestroy reaches it even if the object was never active
            return trigger;
        }

        private void OnDisable() => _disabled.OnNext(Unit.Default);

        private void OnDestroy()
        {
            _disabled.OnNext(Unit.Default);
            _destroyed.OnNext(Unit.Default);
            _destroyed.OnCompleted();
        }
    }
}
