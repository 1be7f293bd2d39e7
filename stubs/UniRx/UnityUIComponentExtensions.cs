// Stand-in for UniRx's UI helpers (UnityUIComponentExtensions, UnityEventExtensions): UnityEvent.AsObservable
// and the controls' OnValueChangedAsObservable, which emits the current value on subscribe, then each change.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) =>
            System.Reactive.Linq.Observable.Create<Unit>(observer =>
            {
                UnityAction handler = () => observer.OnNext(Unit.Default);
                unityEvent.AddListener(handler);
                return () => unityEvent.RemoveListener(handler);
            });

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) =>
            System.Reactive.Linq.Observable.Create<T>(observer =>
            {
                UnityAction<T> handler = observer.OnNext;
                unityEvent.AddListener(handler);
                return () => unityEvent.RemoveListener(handler);
            });
    }

    public static class UnityUIComponentExtensions
    {
        private static IObservable<T> StartingWith<T>(Func<T> current, Func<UnityEvent<T>> changes) =>
            System.Reactive.Linq.Observable.Create<T>(observer =>
            {
                observer.OnNext(current());
                return changes().AsObservable().Subscribe(observer);
            });

        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) =>
            StartingWith(() => toggle.isOn, () => toggle.onValueChanged);

        public static IObservable<float> OnValueChangedAsObservable(this Slider slider) =>
            StartingWith(() => slider.value, () => slider.onValueChanged);

        public static IObservable<string> OnValueChangedAsObservable(this InputField inputField) =>
            StartingWith(() => inputField.text, () => inputField.onValueChanged);

        public static IObservable<int> OnValueChangedAsObservable(this Dropdown dropdown) =>
            StartingWith(() => dropdown.value, () => dropdown.onValueChanged);
    }
}
