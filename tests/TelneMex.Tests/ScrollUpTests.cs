/*
 * Drives the scroll-up text element through the editor headlessly. Each test opens a fresh
 * presentation with SlideEditorTests.OpenNew and adds an element through the scene's view model
 * with AddScrollUp. It then checks the element's data, its editor dialog, its scroll position over
 * slide time, saving and reopening, and the debug restyle controls. The helpers share one cast
 * chain: the view's Data is treated as ScrollUpTextElementData and its first styled run as
 * RichTextData, so they only work on views that hold that data. A presentation must be open before
 * AddScrollUp runs, because it reads the selected slide.
 */
using System.Linq;
using TelneMex.DebugDetail;
using TelneMex.Models.RichText;
using TelneMex.Models.ScrollUpText;
using TelneMex.Player;
using TelneMex.Presentations;
using TelneMex.UI.Slides;
using TelneMex.ViewModels.ScrollUpText;
using TelneMex.Views.ScrollUpText;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace TelneMex.Tests
{
    public class ScrollUpTests
    {
        /// <summary>
        /// Adds through the view model rather than the slides manager, then waits one frame so the
        /// new view is in the slide's element list. The newest view is taken as the last one, which
        /// matters when a slide holds several.
        /// </summary>
        private static ScrollUpTextElementView AddScrollUp()
        {
            Object.FindObjectOfType<ScrollUpTextViewModel>().AddScrollUpText();
            Headless.Frames(1);
            return SlidesManager.Instance.SelectedSlide.ElementList.OfType<ScrollUpTextElementView>().Last();
        }

        private static ScrollUpTextElementData Data(ScrollUpTextElementView view) => (ScrollUpTextElementData) view.Data;

        /// <summary>
        /// Returns only the plain text of the first run, without the colour and size markup that
        /// the editor input shows for the same run.
        /// </summary>
        private static string Run(ScrollUpTextElementView view) => ((RichTextData) Data(view).StyledTextList.First()).Text;

        [Fact]
        public void AddedScrollUpTextIsOneUndoStep()
        {
            SlideEditorTests.OpenNew();
            var slide = SlidesManager.Instance.SelectedSlide;
            var view = AddScrollUp();
            Assert.Equal("ScrollUpText", view.name);
            Assert.Same(slide.CommonElementLayer, view.transform.parent);
            Assert.Contains(view, SlidesManager.Instance.AllElements);
            // A new element starts with placeholder text at font size 82; the editor test below
            // relies on the same defaults when it compares the tagged input text.
            Assert.Equal("Double click to edit", Run(view));
            Assert.Equal(82, Data(view).FontSize);

            // One Undo must remove the element from both the slide's list and the manager's global
            // list, so adding counts as a single undo step; Redo brings back exactly one view.
            UndoController.Singleton.Undo();
            Headless.Frames(1);
            Assert.Empty(slide.ElementList);
            Assert.DoesNotContain(SlidesManager.Instance.AllElements, element => element is ScrollUpTextElementView);
            UndoController.Singleton.Redo();
            Assert.Single(slide.ElementList.OfType<ScrollUpTextElementView>());
        }

        [Fact]
        public void EditorEditsTheTaggedTextAndRevertsThisOpening()
        {
            SlideEditorTests.OpenNew();
            var first = AddScrollUp();
            var second = AddScrollUp();
            // Looks the editor view up through the view model's _editorView member; if that member
            // is not a GameObject, editor stays null and the first assertion on it throws.
            var editor = Object.FindObjectOfType<ScrollUpTextEditorViewModel>().Get("_editorView") is GameObject go ? go.GetComponent<ScrollUpTextEditorView>() : null;
            first.OnDoubleClick(new PointerEventData(EventSystem.current));
            Assert.True(editor.gameObject.activeSelf);
            // The editor is already open on the first element, and the assertions below show this
            // second double-click does not retarget it: the toggle and the text edit land on the
            // first element only.
            second.OnDoubleClick(new PointerEventData(EventSystem.current));
            var input = editor.transform.Find("TextInput").GetComponent<InputField>();
            // The input shows the run wrapped in colour and size tags, with the colour written as
            // eight hex digits including alpha.
            Assert.Equal("<color=#FFFFFFFF><size=82>Double click to edit</size></color>", input.text);

            editor.transform.Find("TopOffsetToggle").GetComponent<Toggle>().isOn = true;
            Assert.True(Data(first).UseOffsetFromTop);
            Assert.False(Data(second).UseOffsetFromTop);
            input.text = "<color=#FFFFFFFF><size=82>Rolling credits</size></color>";
            // Setting the text alone does not store it; the end-edit event is what writes the
            // untagged text back into the element and into its Text children.
            input.onEndEdit.Invoke(input.text);
            Assert.Equal("Rolling credits", Run(first));
            Assert.Equal("<color=#FFFFFFFF><size=82>Rolling credits</size></color>", input.text);
            Assert.Contains("Rolling credits", first.GetComponentsInChildren<Text>().Select(text => text.text).Last());

            // Revert undoes every change made since this editor was opened, both the text and the
            // toggle, not only the last one.
            editor.Revert();
            Assert.Equal("Double click to edit", Run(first));
            Assert.False(Data(first).UseOffsetFromTop);
            editor.Close();
            Assert.False(editor.gameObject.activeSelf);
        }

        [Fact]
        public void ScrollFollowsSlideTimeAndSpacersFollowTheFlags()
        {
            SlideEditorTests.OpenNew();
            var view = AddScrollUp();
            var slide = SlidesManager.Instance.SelectedSlide;
            var scrollRect = view.GetComponent<ScrollRect>();
            // Scroll position tracks slide time linearly from top to bottom: at time 0 it is 1,
            // and at a quarter of the duration it is 1 - 0.25 = 0.75, compared to three decimals.
            slide.SetAnimationOn(0);
            Assert.Equal(1f, scrollRect.verticalNormalizedPosition, 3);
            slide.SetAnimationOn(slide.Data.Duration / 4);
            Assert.Equal(0.75f, scrollRect.verticalNormalizedPosition, 3);

            var header = view.GetComponentInChildren<ScrollUpHeaderView>().LayoutComponent;
            var footer = view.GetComponentInChildren<ScrollUpFooterView>().LayoutComponent;
            // Without flags the header has some height below 600; turning on the top offset makes
            // it exactly 600, while the footer's min height is -1.
            Assert.True(header.minHeight > 0 && header.minHeight < 600);
            Data(view).UseOffsetFromTop = true;
            Assert.Equal(600, header.minHeight);
            Assert.Equal(-1, footer.minHeight);
        }

        [Fact]
        public void ScrollUpTextIsSavedAndReopened()
        {
            var presentation = SlideEditorTests.OpenNew();
            var view = AddScrollUp();
            // The bottom offset, the alignment and bold style are all changed before saving, so
            // the reopened copy can be checked for each of them.
            Data(view).UseOffsetFromBottom = true;
            Data(view).Alignment = TextAnchor.UpperLeft;
            Object.FindObjectOfType<TestControlsScrollUpText>().Bold();
            var id = view.Data.UniqueIdentifier;
            presentation.Save(true);

            // Reopening builds a new Presentation from the same id, so everything asserted below
            // comes from storage, including the element's unique identifier and object name.
            SlideEditorTests.Open(new Presentation(presentation.Id));
            var restored = SlidesManager.Instance.SelectedSlide.ElementList.OfType<ScrollUpTextElementView>().Single();
            Assert.Equal(id, restored.Data.UniqueIdentifier);
            Assert.Equal("ScrollUpText", restored.name);
            Assert.True(Data(restored).UseOffsetFromBottom);
            Assert.Equal(TextAnchor.UpperLeft, Data(restored).Alignment);
            Assert.Equal(FontStyle.Bold, Data(restored).StyledTextList.First().Style);
            Assert.Equal("Double click to edit", Run(restored));
        }

        [Fact]
        public void DebugControlsRestyleEveryScrollUpText()
        {
            SlideEditorTests.OpenNew();
            var first = AddScrollUp();
            Object.FindObjectOfType<EditListViewController>().AddSlideWithTemplate();
            // The second element goes on a second slide, so the check shows the debug controls
            // also reach scroll-up texts outside the selected slide.
            SlidesManager.Instance.SetSelectedSlideIdentifier(SlidesManager.Instance.Collection.OrderedData[1].Id);
            var second = AddScrollUp();
            var controls = Object.FindObjectOfType<TestControlsScrollUpText>();
            // RedColor and ApplyText act on every scroll-up text at once; ApplyText uses whatever
            // TextField holds at the time of the call.
            controls.RedColor();
            controls.TextField.text = "Thanks";
            controls.ApplyText();
            foreach (var view in new[] { first, second })
            {
                Assert.Equal(Color.red, Data(view).StyledTextList.First().TextColor);
                Assert.Equal("Thanks", Run(view));
            }
        }
    }
}
