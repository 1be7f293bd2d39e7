/*
 * Store of slides keyed by a unique identifier string: slides can be appended, inserted, removed,
 * moved to a position, cloned and looked up as data or as a controller, and installed with a
 * duration or uninstalled. Perform, Schedule and Cancel aim an action at the controller of one
 * slide, and Schedule returns a bool. ToJson returns an array of Hashtables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;


namespace TelneMex.UI.Slides
{
    public interface ISlideCollection
    {
        [NotNull]   SlideData[]                     OrderedData          { get; }
        [NotNull]   SlideData[]                     InstalledData        { get; }
        [NotNull]   IEnumerable<SlideController>    AllSlideControllers  { get; }
        
        int                                         Count               { get; }

        void PushBack       ([NotNull] SlideData        data);
        void PushBack       ([NotNull] SlideData[]      dataList);
        void Insert         ([NotNull] SlideData        data);
        void Remove         ([NotNull] string           uniqueIdentifier);
        void Move           ([NotNull] string           uniqueIdentifier,   int         toPosition);
        /// <summary>
        /// Install takes a float duration, while Uninstall needs only the identifier.
        /// </summary>
        void Install        ([NotNull] string           uniqueIdentifier,   float       withDuration);
        void Uninstall      ([NotNull] string           uniqueIdentifier);

        [NotNull]       SlideData           CloneSlide      ([NotNull] string   uniqueIdentifier);

        [NotNull]       SlideData           GetSlideData    ([NotNull] string   uniqueIdentifier);
        [NotNull]       SlideController     GetSlideController  ([NotNull] string   uniqueIdentifier);

                        /// <summary>
                        /// Contains lets callers check an id before calling GetSlideData or
                        /// GetSlideController, whose results are annotated non-null.
                        /// </summary>
                        bool                Contains            ([NotNull] string   uniqueIdentifier);

        void    Perform     ([NotNull] Action<SlideController>  action, [NotNull] string    slideWithId);
        bool    Schedule    ([NotNull] Action<SlideController>  action, [NotNull] string    slideWithId);
        void    Cancel      ([NotNull] Action<SlideController>  action, [NotNull] string    slideWithId);


        [NotNull]       Hashtable       []          ToJson              ();
    }
}
