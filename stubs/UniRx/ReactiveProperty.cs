// Stand-in for UniRx's ReactiveProperty and ReactiveCommand. A ReactiveProperty gives each new subscriber
// its current value, then every change (setting an equal value notifies nobody). Its value is a serialized
// field, so Instantiate gives the copy a property of its own with the same value.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        [SerializeField] private T value;
        private readonly Subject<T> _changed = new Subject<T>();
        private readonly object _gate = new object();

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get => value;
            set
            {
                lock (_gate)
                {
                    if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                    this.value = value;
                    _changed.OnNext(value);
                }
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            lock (_gate)
            {
                observer.OnNext(value);
                return _changed.Subscribe(observer);
            }
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    public class ReactiveCommand<T> : IObservable<T>
    {
        private readonly Subject<T> _executed = new Subject<T>();

        public void Execute(T parameter) => _executed.OnNext(parameter);

        public IDisposable Subscribe(IObserver<T> observer) => _executed.Subscribe(observer);
    }

    public class ReactiveCommand : ReactiveCommand<Unit>
    {
        public void Execute() => Execute(Unit.Default);
    }
}
