/*
 * Drives the slide editor scene headlessly. OpenNew and Open create or reopen a presentation and
 * load the working-region scene, and the other helpers add images, read list cells in on-screen
 * order, read slide ids in collection order, and press Ctrl+Z. The tests cover the slide list and
 * its undo chain, duplication, template backgrounds, saving and reopening, purging unused stored
 * data, the presentation length limit, the transform frame, the layers panel and thumbnails.
 * OpenNew and Open are internal and are also used by the scroll-up tests; every scene helper needs
 * Open to have run first.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.DebugDetail;
using TelneMex.DesignTemplates;
using TelneMex.DesignTemplates.v2;
using TelneMex.EditingFrame;
using TelneMex.Models.Video;
using TelneMex.Models.VideoTrack;
using TelneMex.Player;
using TelneMex.Presentations;
using TelneMex.SlideElements;
using TelneMex.UI.Alerts;
using TelneMex.UI.Layers;
using TelneMex.UI.Slides;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using Object = UnityEngine.Object;

namespace TelneMex.Tests
{
    public class SlideEditorTests
    {
        private static SlidesManager Manager => SlidesManager.Instance;

        /// <summary>
        /// The id comes from the callback and is used on the very next line, so the callback has to
        /// run before CreateEmptyPresentation returns. Internal data and a default
        /// DesignSettingsData are stored before the editor opens the presentation.
        /// </summary>
        internal static Presentation OpenNew()
        {
            string id = null;
            PresentationManager.CreateEmptyPresentation("Slides", created => id = created);
            var presentation = new Presentation(id);
            presentation.SaveInternalData();
            presentation.Container.Put(new DesignSettingsData());
            return Open(presentation);
        }

        /// <summary>Opens the editor as the dashboard does; an image prefab is added while its scene part is missing.</summary>
        internal static Presentation Open(Presentation presentation)
        {
            // Reset clears the previous scene, so each call starts from an empty engine; the
            // callback registered next builds the scene when LoadScene runs.
            Headless.Reset();
            SceneManager.AddScene(Constants.WORKINGREGION_SCENE, () =>
            {
                WorkingRegionScene.Build();
                var manager = Object.FindObjectOfType<SlidesManager>();
                // If the scene already holds an image prefab that has an ImageElement, nothing is
                // added.
                if (manager.Get("_imagePrefab") is GameObject prefab && prefab.GetComponent<ImageElement>() != null) return;
                var holder = new GameObject("TestTemplates");
                // Because the holder is inactive, the prefab under it is inactive in the hierarchy
                // and stays out of the live scene.
                holder.SetActive(false);
                var image = new GameObject("ImagePrefab");
                image.transform.SetParent(holder.transform, false);
                image.AddComponent<ImageElement>();
                manager.Set("_imagePrefab", image);
            });
            // The current presentation is set before LoadScene, and three frames pass before the
            // presentation is returned.
            Presentation.SetCurrentPresentation(presentation);
            SceneManager.LoadScene(Constants.WORKINGREGION_SCENE);
            Headless.Frames(3);
            return presentation;
        }

        /// <summary>
        /// Stores a 4×2 texture under the id only when none is there, so repeated calls with the
        /// same id reuse it. The image is requested at 2000×1000, and the frame test shows it
        /// placed 1280 wide. The new element is taken as the last one in the manager's list.
        /// </summary>
        internal static ImageElement AddImage(string textureId = "pic")
        {
            if (!Presentation.Current.Container.Contains<Texture2D>(textureId))
                Presentation.Current.Container.Put(new Texture2D(4, 2), textureId, typeof(Texture2D));
            Manager.AddImage(2000, 1000, textureId);
            return (ImageElement) Manager.AllElements.Last();
        }

        /// <summary>
        /// Waits a frame so the list view catches up, then sorts the cells by sibling index, which
        /// is their order in the list.
        /// </summary>
        private static AbstractEditSlideListViewCell[] Cells()
        {
            Headless.Frames(1);
            return Object.FindObjectOfType<EditListViewController>().GetComponentsInChildren<AbstractEditSlideListViewCell>()
                .OrderBy(cell => cell.transform.GetSiblingIndex()).ToArray();
        }

        private static string[] Ids() => Manager.Collection.OrderedData.Select(data => data.Id).ToArray();

        /// <summary>
        /// Waits seven frames first because, as the hotkey test shows, a Ctrl+Z pressed too soon
        /// after the previous one is ignored.
        /// </summary>
        private static void Undo()
        {
            Headless.Frames(7);
            Input.PressKey("z", EventModifiers.Control);
            Headless.Frames(1);
        }

        [Fact]
        public void NewProjectOpensWithOneInstalledSlideAndItsCell()
        {
            var presentation = OpenNew();
            // A new project has exactly one installed slide: it is selected, active, lasts the
            // whole presentation and has a black gradient background.
            var slide = Assert.Single(Manager.Collection.InstalledData);
            Assert.Equal(presentation.PresentationLength, slide.Duration);
            Assert.Same(slide, Manager.SelectedSlideData);
            Assert.True(Manager.SelectedSlide.gameObject.activeInHierarchy);
            Assert.Equal(new Color32(0, 0, 0, 255), (Color32) Manager.SelectedSlide.BackgroundObject.GetComponent<UIGradient>().StartColor);
            var cell = Assert.Single(Cells());
            Assert.Equal("1", cell.transform.Find("SlideNumberLabel").GetComponent<Text>().text);
            // The only cell shows the number 1, and its delete button is hidden.
            Assert.False(cell.transform.Find("SettingsPanel/DeleteCellButton").gameObject.activeSelf);
        }

        [Fact]
        public void SlideListEditsAreUndoneOneByOne()
        {
            OpenNew();
            var list = Object.FindObjectOfType<EditListViewController>();
            list.AddSlideWithTemplate();
            list.AddSlideWithTemplate();
            var cells = Cells();
            Assert.Equal(3, cells.Length);
            var start = Ids();

            // Turning a cell's toggle on selects that cell's slide.
            cells[1].transform.Find("SelectionToggle").GetComponent<Toggle>().isOn = true;
            Assert.Equal(start[1], Manager.SelectedSlideIdentifier);
            var image = AddImage();
            ((ClassicSlideListViewCell) Cells()[1]).OnCallDuplication();
            // The duplicate is inserted right after its source, at index 2, and its element gets a
            // new unique identifier.
            var clone = Manager.Collection.GetSlideController(Ids()[2]);
            Assert.Equal(new[] { start[0], start[1], clone.Data.Id, start[2] }, Ids());
            Assert.NotEqual(image.Data.UniqueIdentifier, Assert.Single(clone.ElementList).Data.UniqueIdentifier);

            // Removing asks for confirmation. The second button cancels and keeps four slides; the
            // first confirms, dropping the clone and its elements from the manager's list.
            Cells()[2].OnCallRemoveSlide();
            Headless.Frames(1);
            Object.FindObjectOfType<AlertWindow>().OnSecondButtonClick();
            Assert.Equal(4, Manager.Collection.Count);
            Cells()[2].OnCallRemoveSlide();
            Headless.Frames(1);
            Object.FindObjectOfType<AlertWindow>().OnFirstButtonClick();
            Assert.Equal(start, Ids());
            Assert.DoesNotContain(Manager.AllElements, element => element.ParentSlideController == clone);

            var third = Cells()[2].gameObject;
            // Dragging the third cell to the top changes the order from [0,1,2] to [2,0,1]. Move
            // to index 3 with three slides throws.
            list.ElementDropped(new ReorderableList.ReorderableListEventStruct { SourceObject = third, FromIndex = 2, ToIndex = 0 });
            Assert.Equal(new[] { start[2], start[0], start[1] }, Ids());
            Assert.Throws<ArgumentOutOfRangeException>(() => Manager.Collection.Move(start[0], 3));

            // Undo steps come back newest first: the reorder, then the removal (the clone returns
            // at index 2 with its element registered again), then the duplication. The last two
            // undos leave only the first slide and its one cell.
            Undo();
            Assert.Equal(start, Ids());
            Undo();
            Assert.Equal(clone.Data.Id, Ids()[2]);
            var restored = Manager.Collection.GetSlideController(clone.Data.Id);
            Assert.Single(restored.ElementList);
            Assert.Contains(restored.ElementList.Single(), Manager.AllElements);
            Undo();
            Assert.Equal(start, Ids());
            Undo();
            Undo();
            Assert.Equal(new[] { start[0] }, Ids());
            Assert.Single(Cells());
        }

        [Fact]
        public void DuplicateUndoneAndRedoneKeepsTheCopysElements()
        {
            OpenNew();
            AddImage();
            ((ClassicSlideListViewCell) Cells()[0]).OnCallDuplication();
            var copy = Manager.Collection.GetSlideController(Ids()[1]).ElementList.Single();
            // The duplication is undone and then redone; the redone copy keeps the same element
            // identifier and the 1280 width.
            Undo();
            UndoController.Singleton.Redo();
            var redone = Assert.Single(Manager.Collection.GetSlideController(Ids()[1]).ElementList);
            Assert.Equal(copy.Data.UniqueIdentifier, redone.Data.UniqueIdentifier);
            Assert.Equal(1280, redone.TransformData.Width);
        }

        [Fact]
        public void DuplicateKeepsItsOwnFontData()
        {
            OpenNew();
            ((ClassicSlideListViewCell) Cells()[0]).OnCallDuplication();
            var copy = Manager.Collection.GetSlideData(Ids()[1]);
            // Changing the copy's font data leaves the source's values null, so duplication gives
            // each slide its own data objects.
            copy.BackupData.FontName = "Georgia";
            copy.RestoredData.FontSize = 40;
            var source = Manager.Collection.GetSlideData(Ids()[0]);
            Assert.Null(source.BackupData.FontName);
            Assert.Null(source.RestoredData.FontSize);
        }

        [Fact]
        public void BackgroundFollowsTheTemplateType()
        {
            var presentation = OpenNew();
            var slide = Manager.SelectedSlide;
            var gradient = new GradientDesignTemplate();
            // Colours are given as comma-separated RGBA strings on a 0–255 scale.
            gradient.FromObject(new Hashtable { { "Id", "g" }, { "Name", "g" }, { "StartColor", "255,0,0,255" }, { "FinishColor", "0,0,255,255" } });
            presentation.Container.Put<string, DesignTemplate>(gradient, "g");
            // A gradient template sets the gradient's start and end colours, with offset 0.
            slide.ChangeTemplate("g");
            var colours = slide.BackgroundObject.GetComponent<UIGradient>();
            Assert.Equal(0, colours.Offset);
            Assert.Equal(Color.red, colours.StartColor);
            Assert.Equal(Color.blue, colours.EndColor);

            var texture = new Texture2D(8, 8);
            presentation.Container.Put(texture, "bg", typeof(Texture2D));
            presentation.Container.Put<string, DesignTemplate>(new PresetDesignTemplate { ImageId = "bg" }, "p");
            // A preset template with an image turns the gradient off and shows that exact texture;
            // the slide records the new template id.
            slide.ChangeTemplate("p");
            Assert.False(colours.enabled);
            Assert.Same(texture, slide.BackgroundObject.GetComponent<RawImage>().texture);
            Assert.Equal("p", slide.Data.TemplateId);
        }

        [Fact]
        public void SavedProjectReopensWithItsSlidesAndElements()
        {
            var presentation = OpenNew();
            var image = AddImage();
            Object.FindObjectOfType<EditListViewController>().AddSlideWithTemplate();
            Manager.SetSelectedSlideIdentifier(Ids()[1]);
            var second = AddImage("other");
            // Clicking this button writes the project: afterwards the file checked below exists
            // and a 256×144 thumbnail is stored.
            Object.FindObjectOfType<VideoTrackSavingTestController>().GetComponent<Button>().onClick.Invoke();

            var root = PresentationManager.GetPresentationRootPath(presentation.Id);
            Assert.True(File.Exists(Path.Combine(root, "fvsl.json")));
            var thumb = presentation.Container.Get<Texture2D>("thumb");
            Assert.Equal(new Vector2(256, 144), new Vector2(thumb.width, thumb.height));
            var ids = Ids();

            // After reopening, the slide order, the selection of the first slide and each slide's
            // single image come back, and only one slide is installed.
            Open(new Presentation(presentation.Id));
            Assert.Equal(ids, Ids());
            Assert.Equal(ids[0], Manager.SelectedSlideIdentifier);
            Assert.Single(Manager.Collection.InstalledData);
            var elements = Manager.Collection.AllSlideControllers.Select(slide => slide.ElementList.Single()).Cast<ImageElement>().ToArray();
            Assert.Equal(new[] { image.Data.UniqueIdentifier, second.Data.UniqueIdentifier }, elements.Select(element => element.Data.UniqueIdentifier));
            Assert.Equal(image.TransformData.Width, elements[0].TransformData.Width);
            Assert.Equal(2, Manager.AllElements.Count);

            // Console output is captured around PushBack and restored before asserting. The
            // element of type Bogus produces the unknown-type message and is skipped, leaving its
            // slide with no elements.
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            var data = new SlideData(Guid.NewGuid().ToString());
            data.ElementJson = new[] { new Hashtable { { "ElementTransform", new TransformData().ToObject() }, { "ElementData", new Hashtable { { "Type", "Bogus" } } } } };
            Manager.Collection.PushBack(data);
            Console.SetOut(console);
            Assert.Contains(Constants.UNKNOWN_ELEMENT_TYPE, log.ToString());
            Assert.Empty(Manager.Collection.GetSlideController(data.Id).ElementList);
        }

        [Fact]
        public void PurgeDropsWhatNoSlideUses()
        {
            var presentation = OpenNew();
            var container = presentation.Container;
            AddImage("used");
            container.Put(new Texture2D(2, 2), "unused", typeof(Texture2D));
            container.Put<string, DesignTemplate>(new SolidDesignTemplate(), "old");
            container.Put<string, TemplateBrief>(new TemplateBrief(), "old");
            Object.FindObjectOfType<EditListViewController>().AddSlideWithTemplate();
            var removed = Ids()[1];
            // Save(false) keeps the data of removed slides; only Save(true) purges it.
            presentation.Save(false);
            Assert.True(container.Contains<SlideData>(removed));

            // After removal, Save(true) drops the removed slide's data, the unused texture, and
            // the template and brief stored under "old". The used texture, the thumbnail and the
            // template entry under the null key stay.
            Manager.Collection.Remove(removed);
            presentation.Save(true);
            Assert.False(container.Contains<SlideData>(removed));
            Assert.True(container.Contains<SlideData>(Ids()[0]));
            Assert.False(container.Contains<Texture2D>("unused"));
            Assert.True(container.Contains<Texture2D>("used"));
            Assert.True(container.Contains<Texture2D>("thumb"));
            Assert.False(container.Contains<DesignTemplate>("old"));
            Assert.False(container.Contains<TemplateBrief>("old"));
            Assert.True(container.Contains<DesignTemplate>(null));
        }

        [Fact]
        public void LengthIsRefusedBelowVideoEndOrLastStart()
        {
            var presentation = OpenNew();
            presentation.Container.Put<string, VideoBrief>(new VideoBrief { Duration = 90 }, "v");
            presentation.Container.Put<string, VideoTrackModel>(new VideoTrackModel("t", "v", 90) { Offset = 20 }, "t");
            float reported = 0;
            presentation.OnPresentationLengthWasChanged = value => reported = value;

            // A video 90 long placed at offset 20 gives a minimum of 90 + 20 = 110. Setting 105 is
            // refused and the length keeps its earlier value of 120. Setting 160 is accepted,
            // reported through the callback and copied to the selected slide's duration.
            Assert.Equal(110, presentation.MinimalPresentationLength());
            presentation.PresentationLength = 105;
            Assert.Equal(120, presentation.PresentationLength);
            presentation.PresentationLength = 160;
            Assert.Equal(160, presentation.PresentationLength);
            Assert.Equal(160, reported);
            Assert.Equal(160, Manager.SelectedSlideData.Duration);

            Object.FindObjectOfType<EditListViewController>().AddSlideWithTemplate();
            // With slides installed at 170 and 1, the minimum becomes the larger value plus 0.5,
            // which is 170.5. So 170.2 is refused and the length stays at 160.
            Manager.Collection.Install(Ids()[0], 170);
            Manager.Collection.Install(Ids()[1], 1);
            Assert.Equal(170.5f, presentation.MinimalPresentationLength());
            presentation.PresentationLength = 170.2f;
            Assert.Equal(160, presentation.PresentationLength);
        }

        [Fact]
        public void FrameFollowsSelectionAndResizesAsOneUndoStep()
        {
            OpenNew();
            var image = AddImage();
            image.OnSelectElement(new PointerEventData(EventSystem.current));
            var frame = TransformFrameController.Instance;
            var controls = (RectTransform) frame.Controls.transform;
            Assert.Same(image, Manager.SelectedObject);
            Assert.True(controls.gameObject.activeSelf);
            // The 2000×1000 image placed 1280 wide is 640 tall. Centred on a height of 720, its
            // bottom anchor is 0.5 - 640/720/2 ≈ 0.056, and it spans the full width, with
            // anchorMax.x at 1.
            Assert.Equal(0.5f - 640f / 720 / 2, controls.anchorMin.y, 3);
            Assert.Equal(1f, controls.anchorMax.x, 3);
            Assert.Equal(1280, image.TransformData.Width);

            var handle = controls.Find("ResizeHandle").GetComponent<TransformFrameControls.Handle>();
            var drag = new PointerEventData(EventSystem.current) { delta = new Vector2(-160, 0) };
            // One drag of -160 on the resize handle leaves the width at 960, 320 less than 1280,
            // both in the RectTransform and in the stored data.
            handle.OnBeginDrag(drag);
            handle.OnDrag(drag);
            handle.OnEndDrag(drag);
            Assert.Equal(960, ((RectTransform) image.transform).rect.width, 3);
            Assert.Equal(960, image.TransformData.Width, 3);
            // Mask changes are bracketed by begin and end calls; a factor of 0.25 gives a width of
            // 320 = 1280 × 0.25.
            frame.OnBeginChangeSize();
            frame.UpdateMask(0.25, 0.25, Vector3.zero, Quaternion.identity);
            frame.OnEndChangeSize();
            Assert.Equal(320, image.TransformData.Width, 3);

            // Each resize is its own undo step. The first Undo restores 960, with the controls
            // spanning 0.75 of the width (960/1280); the second restores 1280.
            Undo();
            Assert.Equal(960, image.TransformData.Width, 3);
            Assert.Equal(0.75f, controls.anchorMax.x - controls.anchorMin.x, 3);
            Undo();
            Assert.Equal(1280, image.TransformData.Width, 3);

            // The controls hide while a bulk action is on and return when it ends.
            Manager.BulkAction = true;
            Assert.False(controls.gameObject.activeSelf);
            Manager.BulkAction = false;
            Assert.True(controls.gameObject.activeSelf);

            // Delete removes the selected element from both the slide and the manager, clears the
            // selection and hides the frame.
            Headless.Frames(7);
            Input.PressKey("Delete");
            Headless.Frames(1);
            Assert.Empty(Manager.SelectedSlide.ElementList);
            Assert.Empty(Manager.AllElements);
            Assert.Null(Manager.SelectedObject);
            Assert.False(controls.gameObject.activeSelf);
        }

        [Fact]
        public void LayersListTheSelectedSlideTopFirstWhileOpen()
        {
            OpenNew();
            AddImage();
            // Rows are filled only while the accordion is open: the panel is empty at first and
            // shows one row a frame after opening.
            var rows = LayersControler.Instance.transform.Find("Rows");
            Assert.Equal(0, rows.childCount);
            LayersControler.Instance.AccordionElement.isOn = true;
            Headless.Frames(1);
            Assert.Equal(1, rows.childCount);

            var top = AddImage();
            top.name = "Top";
            // After a refresh, the topmost element is listed first.
            LayersControler.Instance.UpdateElementOrderAccordition();
            Headless.Frames(1);
            Assert.Equal(new[] { "Top", "Image" }, rows.Cast<Transform>().Select(row => row.GetComponent<Text>().text));

            // Once the accordion is closed, adding a third image leaves the two rows as they were.
            LayersControler.Instance.AccordionElement.isOn = false;
            AddImage();
            Headless.Frames(1);
            Assert.Equal(2, rows.childCount);
        }

        [Fact]
        public void ThumbnailReachesItsCellAndUnchangedSlidesAreSkipped()
        {
            OpenNew();
            var slide = Manager.SelectedSlide;
            var thumbnail = slide.Thumbnail;
            Assert.NotNull(thumbnail);
            // The slide's thumbnail texture is the very object that its cell displays.
            Assert.Same(thumbnail, Cells()[0].transform.Find("CellThumbnail").GetComponent<RawImage>().texture);

            // A red pixel survives ForceUpdateSlide on an unchanged slide, so no render happened;
            // RequestThumbnailRender then renders and overwrites it.
            thumbnail.SetPixel(0, 0, Color.red);
            Manager.ForceUpdateSlide(slide.Data);
            Headless.Frames(1);
            Assert.Equal(Color.red, thumbnail.GetPixel(0, 0));
            slide.RequestThumbnailRender();
            Headless.Frames(1);
            Assert.NotEqual(Color.red, thumbnail.GetPixel(0, 0));
        }
    }
}
