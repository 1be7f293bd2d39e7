/*
 * A dashboard presentation element and its delegate: the element holds a nullable presentation id
 * and brief, accepts name and tag updates, can be shown, hidden or removed, and its delegate
 * receives clicks on the element, extra-button clicks with a position, and scroll events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TelneMex.Models.Presentations;
using JetBrains.Annotations;


namespace TelneMex.UI.Dashboard 
{ 
	public interface IPresentationElement 
	{
        [CanBeNull]
        IPresenrationElementDelegate	Delegate    { [UsedImplicitly] get; set; }

        [CanBeNull]
        string  PresentationUniqueIdentifier    { get; set; }

        [CanBeNull]
        PresentationBrief CurrentPresentationBrief { get; }

        void UpdatePresentationName([NotNull] string presentationName);
        void UpdatePresentationTag ([NotNull] string presentationTag);

        void SetVisible (bool visible);

        void RemoveView ();
	}

	public interface IPresenrationElementDelegate
	{
		void ExtraButtonClicked	([NotNull] IPresentationElement element, Vector3 position);
		void ElementClicked		([NotNull] IPresentationElement element);
	    void ScrollEventReceived(BaseEventData data);
	}
}
