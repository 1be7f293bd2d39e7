/*
 * Runs the editing session for one scroll-up text element: it opens the editor view when an edit
 * request arrives, keeps that view in sync while it is open, and turns each edit from the view
 * into an undoable action. The edit request is a ScrollUpDataToEdit whose Data is the element's
 * ScrollUpTextElementData; that object becomes the shared _currentData that every change method
 * reads its slide and element ids from. Opening begins an undo group and ViewWasClosed finishes
 * it, so these two calls must be paired around each session. The nested actions never hold a data
 * reference; each one finds the element again by ids when it runs.
 */
#region

using System.Collections.Generic;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.EditingFrame;
using TelneMex.Models.RichText;
using TelneMex.Models.ScrollUpText;
using TelneMex.UI.Slides;
using TelneMex.Views.ScrollUpText;
using JetBrains.Annotations;
using UnityEngine;

#endregion

namespace TelneMex.ViewModels.ScrollUpText
{
    public class ScrollUpTextEditorViewModel : MonoBehaviour, IContainerListener
    {
        /// <summary>
        /// Root of the editor UI. Its active state decides whether requests open it or changes
        /// refresh it, and it must carry an IOpenable component and any number of
        /// IScrollUpProcessor components.
        /// </summary>
        [SerializeField] private GameObject         _editorView;
        /// <summary>
        /// Null until the first edit request is accepted, so the change methods below fail if they
        /// are called before the editor has been opened.
        /// </summary>
        private                  ScrollUpTextElementData _currentData;


        private void OnEnable()
        {
            // Both types are needed: ScrollUpDataToEdit arrives as an addition that opens the
            // editor, and ScrollUpTextElementData arrives as a modification that refreshes it.
            // Each handler ignores the other type through its cast.
            Configuration.MainStorage.SubscriberManager.Subscribe<ScrollUpDataToEdit>(this);
            Configuration.MainStorage.SubscriberManager.Subscribe<ScrollUpTextElementData>(this);
        }

        private void OnDisable()
        {
            Configuration.MainStorage.SubscriberManager.Unsubcribe<ScrollUpDataToEdit>(this);
            Configuration.MainStorage.SubscriberManager.Unsubcribe<ScrollUpTextElementData>(this);
        }

        public void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
        {
            // A request that arrives while the editor is already showing is ignored, so the
            // element being edited is not swapped and a second BeginGroup is not opened before the
            // first one is finished.
            if (_editorView.activeInHierarchy)
            {
                return;
            }

            var data = value as ScrollUpDataToEdit;
            if (data == null)
            {
                return;
            }

            // Requests that wrap some other element type are dropped here.
            var scrollUpData = data.Data as ScrollUpTextElementData;
            if (scrollUpData == null)
            {
                return;
            }

            // _currentData is set before Open and UpdateView because UpdateView reads it and the
            // change methods need its ids.
            _currentData = scrollUpData;
            var openable = _editorView.GetComponent<IOpenable>();
            openable.Open(_currentData);

            // Starts the undo group that ViewWasClosed finishes, so edits made while the editor is
            // open are collected into that group.
            UndoController.Singleton.BeginGroup();

            UpdateView();
        }

        public void ObjectWasModified<TKey, TValue>(object sender, TKey key, TValue value)
        {
            if (!_editorView.activeInHierarchy)
            {
                return;
            }

            var data = value as ScrollUpTextElementData;
            // Only the exact instance being edited triggers a refresh. An equal copy, or data for
            // another element, is ignored.
            if (data == null || !ReferenceEquals(data, _currentData))
            {
                return;
            }

            UpdateView();
        }

        /// <inheritdoc />
        public void ObjectWasRemoved<TKey>(object sender, TKey key, System.Type type)
        {
        }

        /// <inheritdoc />
        public void ObjectDidError<TKey, TError>(object sender, TKey key, TError error, System.Type type)
        {
        }


        public void FontWasChanged(string fontName)
        {
            // The action stores the ids rather than _currentData, and resolves them through
            // GetScrollUpTextData when it runs.
            UndoController.Singleton.Execute(new FontChangeAction(_currentData.SlideId, _currentData.UniqueIdentifier, fontName));
        }

        public void AlignmentWasChanged(TextAnchor alignment)
        {
            UndoController.Singleton.Execute(new AlignmentChangeAction(_currentData.SlideId, _currentData.UniqueIdentifier, alignment));
        }

        public void TopOffsetTriggerWasChanged(bool value)
        {
            UndoController.Singleton.Execute(new TopOffsetTriggerChangeAction(_currentData.SlideId, _currentData.UniqueIdentifier, value));
        }

        public void PlayToEndTriggerWasChanged(bool value)
        {
            UndoController.Singleton.Execute(new PlayToEndChangeAction(_currentData.SlideId, _currentData.UniqueIdentifier, value));
        }

        public void TextWasChanged([NotNull] IEnumerable<IRichTextData> richText)
        {
            UndoController.Singleton.Execute(new RichTextChangeAction(_currentData.SlideId, _currentData.UniqueIdentifier, richText));
        }

        /// <summary>
        /// Handles the end of a color pick. The current styled list is copied first, then
        /// _currentData gets undoData's list back, and the change to the copied list is executed.
        /// When the id lookup resolves to _currentData, the action saves undoData's list as its
        /// previous value, so undo returns to the colors from before the pick.
        /// </summary>
        public void ColorSelectionWasFinished(ScrollUpTextElementData undoData)
        {
            var currentRichText = new List<IRichTextData>(_currentData.StyledTextList);
            _currentData.StyledTextList = undoData.StyledTextList;

            UndoController.Singleton.Execute(new RichTextChangeAction(undoData.SlideId, undoData.UniqueIdentifier, currentRichText));
        }

        private void UpdateView()
        {
            // Every IScrollUpProcessor on the editor view gets the same data object, in the order
            // GetComponents returns them.
            var processors = _editorView.GetComponents<IScrollUpProcessor>();
            foreach (var processor in processors)
            {
                processor.SetData(_currentData);
            }
        }

        public void ViewWasClosed()
        {
            // Closes the group begun in ObjectWasAdded. It must run once for each opening.
            UndoController.Singleton.FinishGroup();
        }

        public void Revert()
        {
            // Calls Undo on the shared controller; nothing in this class tracks what that
            // reverses.
            UndoController.Singleton.Undo();
        }

        private static ScrollUpTextElementData GetScrollUpTextData(string slideId, string elementId)
        {
            var slideController = SlidesManager.Instance.Collection.GetSlideController(slideId);
            // Single throws when no element or more than one element on the slide has this id. The
            // cast below throws if the element's data is not scroll-up text.
            var element = slideController.ElementList.Single(item => string.Equals(item.Data.UniqueIdentifier, elementId));

            return (ScrollUpTextElementData) element.Data;
        }

        #region Slide action

        private class FontChangeAction : TwoWayAction
        {
            private readonly string _slideId;
            private readonly string _elementId;
            private readonly string _value;

            public FontChangeAction(string slideId, string elementId, string value)
            {
                _slideId = slideId;
                _elementId = elementId;
                _value = value;
            }

            /// <inheritdoc />
            public override void UpDo()
            {
                // The element is looked up each time the action runs, so it writes to whatever
                // data object the slide element holds at that moment rather than to one captured
                // earlier.
                var data = GetScrollUpTextData(_slideId, _elementId);

                // The old value is read and stored in a restoring closure in CommitedActions
                // before the new value is written. If the order were reversed, the closure would
                // restore the new value.
                string tmpValue = data.FontName;
                CommitedActions.Add(() => { data.FontName = tmpValue; });

                data.FontName = _value;
            }
        }

        private class AlignmentChangeAction : TwoWayAction
        {
            private readonly string    _slideId;
            private readonly string    _elementId;
            private readonly TextAnchor _value;

            public AlignmentChangeAction(string slideId, string elementId, TextAnchor value)
            {
                _slideId = slideId;
                _elementId = elementId;
                _value = value;
            }

            /// <inheritdoc />
            public override void UpDo()
            {
                var data = GetScrollUpTextData(_slideId, _elementId);

                var tmpValue = data.Alignment;
                CommitedActions.Add(() => { data.Alignment = tmpValue; });

                data.Alignment = _value;
            }
        }

        private class TopOffsetTriggerChangeAction : TwoWayAction
        {
            private readonly string _slideId;
            private readonly string _elementId;
            private readonly bool   _triggerState;

            public TopOffsetTriggerChangeAction(string slideId, string elementId, bool triggerState)
            {
                _slideId = slideId;
                _elementId = elementId;
                _triggerState = triggerState;
            }

            /// <inheritdoc />
            public override void UpDo()
            {
                var data = GetScrollUpTextData(_slideId, _elementId);

                // Same capture-then-write pattern as the font action, applied to UseOffsetFromTop.
                var tmpTriggerState = data.UseOffsetFromTop;
                CommitedActions.Add(() => { data.UseOffsetFromTop = tmpTriggerState; });

                data.UseOffsetFromTop = _triggerState;
            }
        }

        private class PlayToEndChangeAction : TwoWayAction
        {
            private readonly string _slideId;
            private readonly string _elementId;
            private readonly bool   _triggerState;

            public PlayToEndChangeAction(string slideId, string elementId, bool triggerState)
            {
                _slideId = slideId;
                _elementId = elementId;
                _triggerState = triggerState;
            }

            /// <inheritdoc />
            public override void UpDo()
            {
                var data = GetScrollUpTextData(_slideId, _elementId);

                // This action is driven by the play-to-end trigger but stores its value in
                // UseOffsetFromBottom.
                bool tmpTriggerState = data.UseOffsetFromBottom;
                CommitedActions.Add(() => { data.UseOffsetFromBottom = tmpTriggerState; });

                data.UseOffsetFromBottom = _triggerState;
            }
        }

        private class RichTextChangeAction : TwoWayAction
        {
            private readonly string                    _slideId;
            private readonly string                    _elementId;
            private readonly IEnumerable<IRichTextData> _richText;

            public RichTextChangeAction(string slideId, string elementId, IEnumerable<IRichTextData> richText)
            {
                _slideId = slideId;
                _elementId = elementId;
                // Each item is cast to RichTextData for its copy constructor, so any other
                // IRichTextData implementation throws InvalidCastException when the sequence is
                // enumerated.
                _richText = richText.Select(item => new RichTextData((RichTextData) item));
            }

            /// <inheritdoc />
            public override void UpDo()
            {
                var data = GetScrollUpTextData(_slideId, _elementId);

                // The current styled list is projected into RichTextData copies and held by the
                // restoring closure. The cast rule from the constructor applies to these items
                // too.
                var tmpRichText = data.StyledTextList
                                      .Select(item => new RichTextData((RichTextData) item));
                CommitedActions.Add(() => { data.StyledTextList = tmpRichText; });

                data.StyledTextList = _richText;
            }
        }

        #endregion
    }
}
