// Stand-in for UniRx.Triggers' component triggers: OnPointerDown/Up, OnBeginDrag/OnEndDrag and Update as
// observables. As in UniRx, each adds (once) an Observable...Trigger component to the object; the pointer
// triggers implement the EventSystems handler interfaces, so ExecuteEvents reaches them. A trigger's
// observable completes when the trigger is destroyed.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase<T> : MonoBehaviour
    {
        private System.Reactive.Subjects.Subject<T> _subject; // UniRx.Subject is another stand-in's

        internal IObservable<T> AsObservable() => _subject ??= new System.Reactive.Subjects.Subject<T>();

        protected void Raise(T value) => _subject?.OnNext(value);

        private void OnDestroy() => _subject?.OnCompleted();
    }

    public class ObservablePointerDownTrigger : ObservableTriggerBase<PointerEventData>, IPointerDownHandler
    {
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => Raise(eventData);
    }

    public class ObservablePointerUpTrigger : ObservableTriggerBase<PointerEventData>, IPointerUpHandler
    {
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) => Raise(eventData);
    }

    public class ObservableBeginDragTrigger : ObservableTriggerBase<PointerEventData>, IBeginDragHandler
    {
        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData) => Raise(eventData);
    }

    public class ObservableEndDragTrigger : ObservableTriggerBase<PointerEventData>, IEndDragHandler
    {
        void IEndDragHandler.OnEndDrag(PointerEventData eventData) => Raise(eventData);
    }

    public class ObservableUpdateTrigger : ObservableTriggerBase<Unit>
    {
        private void Update() => Raise(Unit.Default);
    }

    public static class ObservableTriggerExtensions
    {
        /// <summary>
        /// A null component makes GetComponent throw here, whereas the UniRx extensions give an
        /// empty observable when the component or its GameObject is null.
        /// </summary>
        private static IObservable<T> Trigger<TTrigger, T>(Component component) where TTrigger : ObservableTriggerBase<T>
        {
            var trigger = component.GetComponent<TTrigger>();
            if (trigger == null) trigger = component.gameObject.AddComponent<TTrigger>();
            return trigger.AsObservable();
        }

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component) =>
            Trigger<ObservablePointerDownTrigger, PointerEventData>(component);

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component) =>
            Trigger<ObservablePointerUpTrigger, PointerEventData>(component);

        public static IObservable<PointerEventData> OnBeginDragAsObservable(this Component component) =>
            Trigger<ObservableBeginDragTrigger, PointerEventData>(component);

        public static IObservable<PointerEventData> OnEndDragAsObservable(this Component component) =>
            Trigger<ObservableEndDragTrigger, PointerEventData>(component);

        public static IObservable<Unit> UpdateAsObservable(this Component component) =>
            Trigger<ObservableUpdateTrigger, Unit>(component);
    }
}
