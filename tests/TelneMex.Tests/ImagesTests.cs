/*
 * Drives the editor's picture features end to end through objects under the scene's Canvas: local
 * import, search and delete in the media library, placing a picture on a slide, watermarks on each
 * slide's watermark layer with their opacity and all-watermarks group, saving and reopening a
 * presentation, and the web tab, which depends on stored account data having agency. Pictures are
 * PNG files written to the test data folder. The file dialog returns whatever path was queued on
 * StandaloneFileBrowser.Answers before the button that opens it is pressed. Work that ends on a
 * later frame is awaited with Headless.Until, and alerts are read and answered through
 * UploadTests.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using SFB;
using TelneMex.Core.Data;
using TelneMex.Player;
using TelneMex.Presentations;
using TelneMex.SlideElements;
using TelneMex.SlideElements.Datas;
using TelneMex.TextPanel;
using TelneMex.LorviVik.Models;
using TelneMex.Pixabay;
using StandIns;
using System;
using TelneMex.UI.MediaLibrary;
using TelneMex.UI.Slides;
using TelneMex.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ImageMetadata = TelneMex.UI.MediaLibrary.MediaLibraryLocalImagesManager.ImageMetadata;
using Object = UnityEngine.Object;

namespace TelneMex.Tests
{
    public class ImagesTests
    {
        private const string Window = "MediaLibrary/MediaLibraryWindow/";
        private const string Local = Window + "LocalImageList/";

        private static SlidesManager Manager => SlidesManager.Instance;

        /// <summary>
        /// Resolves a slash-separated path below the first Canvas found and returns the component
        /// of type T on that object.
        /// </summary>
        private static T At<T>(string path) => Object.FindObjectOfType<Canvas>().transform.Find(path).GetComponent<T>();

        private static ElementsPanel Elements => At<ElementsPanel>("ElementsPanel");

        /// <summary>A fresh project in the editor and an empty local library.</summary>
        private static Presentation Open()
        {
            // Main storage lives in the process-wide data folder and outlives each test, so every
            // stored image metadata record is removed first; ToList takes the ids before any of
            // them is removed.
            var storage = Configuration.MainStorage;
            foreach (var id in storage.Query<ImageMetadata>().ToList()) storage.Remove<ImageMetadata>(id);
            return TextTests.Open();
        }

        /// <summary>A PNG file of a plain colour.</summary>
        private static string Png(string name, int width, int height, Color color)
        {
            var texture = new Texture2D(width, height);
            // Every pixel gets the same colour: width × height entries, e.g. 640 × 480 gives
            // 307,200.
            texture.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
            // Files with the same name overwrite one another in the data folder.
            var path = Path.Combine(Headless.DataFolder, name + ".png");
            File.WriteAllBytes(path, texture.EncodeToPNG());
            return path;
        }

        private static MediaLibraryElement[] Cells()
        {
            // One frame lets the list rebuild; inactive cells are included, so cells hidden by a
            // search still count.
            Headless.Frames(1);
            return At<Transform>(Local + "Content").GetComponentsInChildren<MediaLibraryElement>(true);
        }

        private static MediaLibraryElement Import(string path, int expected)
        {
            // The queued path is what the next file dialog returns, so it has to be queued before
            // OnAddImage opens one.
            StandaloneFileBrowser.Answers.Enqueue(path);
            At<MediaLibraryWindow>(Window.TrimEnd('/')).OnAddImage();
            // Import finishes on a later frame, so this waits until the list holds the expected
            // count and every cell has its id; passing the same count again, as a second import of
            // one file does, shows that no extra cell appears.
            Headless.Until(() => Cells().Length == expected && Cells().All(cell => cell.ElementId != null));
            // Cells are matched by search name, the file name without extension in lower case,
            // e.g. "Blue Sky.png" gives "blue sky".
            return Cells().First(cell => cell.SearchName == Path.GetFileNameWithoutExtension(path).ToLower());
        }

        private static string CloseAlert()
        {
            Headless.Until(() => UploadTests.Alerts().Any());
            // Alerts come back as "title|message"; Single fails if more than one is open, and the
            // title before the bar is what Answer takes.
            var alert = UploadTests.Alerts().Single();
            UploadTests.Answer(alert.Split('|')[0]);
            return alert;
        }

        [Fact]
        public void LocalImportStoresOnePictureAndPressingItPlacesIt()
        {
            var presentation = Open();
            Elements.AddImage();
            Headless.Frames(2);
            // Adding an image opens the media library on its local list.
            Assert.True(At<Transform>(Local.TrimEnd('/')).gameObject.activeInHierarchy);
            var path = Png("red", 640, 480, Color.red);
            var cell = Import(path, 1);
            // The cell's id is computed from the PNG's bytes, so importing the same file again
            // gives the same id and no second cell.
            var id = File.ReadAllBytes(path).ComputeObjectId();
            Assert.Equal(id, cell.ElementId);
            Assert.Equal("red", cell.SearchName);
            var metadata = Configuration.MainStorage.Get<ImageMetadata>(id);
            var thumbnail = Configuration.MainStorage.Get<Texture2D>(metadata.ThumbnailId);
            // The thumbnail keeps the picture's 4:3 shape: 640 × 480 becomes 192 × 144, both sides
            // times 0.3.
            Assert.Equal(new Vector2(192, 144), new Vector2(thumbnail.width, thumbnail.height));
            Import(path, 1);

            // A .png file holding text: the import must end in an error alert and leave the single
            // cell and single metadata record as they were.
            File.WriteAllText(Path.Combine(Headless.DataFolder, "notes.png"), "no picture");
            StandaloneFileBrowser.Answers.Enqueue(Path.Combine(Headless.DataFolder, "notes.png"));
            At<MediaLibraryWindow>(Window.TrimEnd('/')).OnAddImage();
            Assert.Equal("Error|Can't read the image notes.png", CloseAlert());
            Assert.Single(Cells());
            Assert.Single(Configuration.MainStorage.Query<ImageMetadata>());

            // Pressing the cell places the picture as the last element of the selected slide,
            // copies its texture into the presentation's container under the same id, and closes
            // the library window.
            cell.AddToSlide();
            var image = (ImageElement) Manager.AllElements.Last();
            Assert.Equal("Image", image.name);
            Assert.Same(Manager.SelectedSlide, image.ParentSlideController);
            Assert.Equal(640, image.Image.width);
            Assert.True(presentation.Container.Contains<Texture2D>(id));
            Assert.False(At<Transform>(Window.TrimEnd('/')).gameObject.activeSelf);
        }

        [Fact]
        public void SearchHidesOtherCellsAndDeleteLasts()
        {
            Open();
            Elements.AddImage();
            var red = Import(Png("Red Car", 8, 8, Color.red), 1);
            var blue = Import(Png("Blue Sky", 8, 8, Color.blue), 2);
            // The search matches regardless of case: "BLU" hides "red car" and keeps "blue sky";
            // an empty field shows every cell again.
            At<InputField>(Local + "SearchField").text = "BLU";
            Assert.False(red.gameObject.activeSelf);
            Assert.True(blue.gameObject.activeSelf);
            At<InputField>(Local + "SearchField").text = "";
            Assert.True(red.gameObject.activeSelf);

            // The id and thumbnail id are read before deleting, as the metadata is gone
            // afterwards.
            var id = red.ElementId;
            var thumbnail = Configuration.MainStorage.Get<ImageMetadata>(id).ThumbnailId;
            // Deleting removes the cell, the metadata, the picture and its thumbnail from main
            // storage.
            red.transform.Find("DeleteButton").GetComponent<Button>().onClick.Invoke();
            Assert.Single(Cells());
            Assert.False(Configuration.MainStorage.Contains<ImageMetadata>(id));
            Assert.False(Configuration.MainStorage.Contains<Texture2D>(id));
            Assert.False(Configuration.MainStorage.Contains<Texture2D>(thumbnail));

            // Reopening the window rebuilds the list from storage, where only the blue picture is
            // left.
            MediaLibraryController.Instance.HideWindow();
            Elements.AddImage();
            Headless.Until(() => Cells().Length == 1 && Cells()[0].SearchName == "blue sky");
        }

        [Fact]
        public void WatermarkGoesToTheWatermarkLayerAndASecondReplacesIt()
        {
            Open();
            StandaloneFileBrowser.Answers.Enqueue(Png("mark", 200, 100, Color.green));
            Elements.AddWatermark();
            // The watermark appears on a later frame.
            Headless.Until(() => Manager.SelectedSlide.Watermark != null);
            var watermark = Manager.SelectedSlide.Watermark;
            Assert.Equal("Watermark", watermark.name);
            // It sits under the slide's watermark layer, not among ordinary elements, and starts
            // fully opaque.
            Assert.Same(Manager.SelectedSlide.WatermarkLayer, watermark.transform.parent);
            Assert.Equal(1f, ((WatermarkElementData) watermark.Data).Opacity);

            // A second watermark on the same slide reuses the same element with the new picture;
            // its stored width for 2560 × 720 becomes 1280.
            StandaloneFileBrowser.Answers.Enqueue(Png("wide", 2560, 720, Color.blue));
            Elements.AddWatermark();
            Headless.Until(() => watermark.Image.width == 2560);
            Assert.Same(watermark, Manager.SelectedSlide.Watermark);
            Assert.Equal(1280, watermark.TransformData.Width);
            Assert.Single(Manager.AllElements.OfType<WatermarkElement>());

            // An unreadable file gives an error alert and the previous picture stays.
            File.WriteAllText(Path.Combine(Headless.DataFolder, "bad.png"), "no picture");
            StandaloneFileBrowser.Answers.Enqueue(Path.Combine(Headless.DataFolder, "bad.png"));
            Elements.AddWatermark();
            Assert.StartsWith("Error|", CloseAlert());
            Assert.Equal(2560, watermark.Image.width);
        }

        private static WatermarkElement AddWatermark(string path)
        {
            StandaloneFileBrowser.Answers.Enqueue(path);
            Elements.AddWatermark();
            // Waits for the watermark and for its data's UniqueIdentifier, then runs one more
            // frame before returning it.
            Headless.Until(() => Manager.SelectedSlide.Watermark != null && Manager.SelectedSlide.Watermark.Data.UniqueIdentifier != null);
            Headless.Frames(1);
            return Manager.SelectedSlide.Watermark;
        }

        [Fact]
        public void OpacityIsOneUndoStepAndAllWatermarksFollowAsOneGroup()
        {
            Open();
            var path = Png("mark", 20, 20, Color.green);
            var first = AddWatermark(path);
            // A second slide is added and selected, as each slide holds its own watermark.
            Object.FindObjectOfType<EditListViewController>().AddSlideWithTemplate();
            Manager.SetSelectedSlideIdentifier(Manager.Collection.OrderedData.Last().Id);
            var second = AddWatermark(path);

            var settings = At<WatermarkElementConfiguration>("ElementsPanel/WatermarkSettings");
            var slider = At<Slider>("ElementsPanel/WatermarkSettings/OpacitySlider");
            // Selecting a watermark shows the watermark settings with the slider at its opacity.
            Manager.SelectedObject = second;
            Assert.True(settings.gameObject.activeSelf);
            Assert.Equal(1f, slider.value);
            // Moving the slider changes the image's alpha at once but the data's opacity only on
            // pointer-up, which makes one undo step; undo brings both the data and the slider back
            // to 1.
            slider.value = 0.4f;
            Assert.Equal(0.4f, second.TheImage.color.a, 3);
            settings.OnPointerUpFromOpacitySlider();
            Assert.Equal(0.4f, ((WatermarkElementData) second.Data).Opacity, 3);
            Elements.UndoHandler();
            Assert.Equal(1f, ((WatermarkElementData) second.Data).Opacity);
            Assert.Equal(1f, slider.value);

            // A change reported by the element moves the slider without its event, which keeps working.
            slider.value = 0.7f;
            // Adding the same picture again resets the opacity to 1, and the element moves the
            // slider back to 1.
            StandaloneFileBrowser.Answers.Enqueue(path);
            Elements.AddWatermark();
            Headless.Until(() => ((WatermarkElementData) second.Data).Opacity == 1f && second.TheImage.color.a == 1f);
            Assert.Equal(1f, slider.value);
            // The slider still drives the image after that update.
            slider.value = 0.6f;
            Assert.Equal(0.6f, second.TheImage.color.a, 3);

            // With the all-watermarks toggle on, one pointer-up gives the watermark on every slide
            // the same opacity.
            At<Toggle>("ElementsPanel/WatermarkSettings/AllWatermarksToggle").isOn = true;
            slider.value = 0.3f;
            settings.OnPointerUpFromOpacitySlider();
            Assert.Equal(0.3f, ((WatermarkElementData) first.Data).Opacity, 3);
            Assert.Equal(0.3f, first.TheImage.color.a, 3);
            // A transform change on one watermark is followed by the others in the group, e.g. a
            // rotation of 30°.
            second.ApplyData(new EditingFrame.TransformData(second.TransformData) { RotationAngleZ = 30 });
            Assert.Equal(30f, first.transform.localEulerAngles.z, 3);
            // One undo brings back the opacity of every watermark in the group.
            Elements.UndoHandler();
            Assert.Equal(1f, ((WatermarkElementData) first.Data).Opacity);
            Assert.Equal(1f, ((WatermarkElementData) second.Data).Opacity);

            // During a bulk action the slider and the toggle can't be used.
            Manager.BulkAction = true;
            Assert.False(slider.interactable);
            Assert.False(At<Toggle>("ElementsPanel/WatermarkSettings/AllWatermarksToggle").interactable);
            Manager.BulkAction = false;
            // Adding text switches the panel from watermark settings to text settings.
            At<ElementsPanel>("ElementsPanel").AddText();
            Assert.False(settings.gameObject.activeSelf);
            Assert.True(At<Transform>("ElementsPanel/TextSettings").gameObject.activeSelf);
        }

        [Fact]
        public void AllWatermarksSavesTheOthersWhereTheyStand()
        {
            var presentation = Open();
            var path = Png("mark", 20, 20, Color.green);
            var first = AddWatermark(path);
            Object.FindObjectOfType<EditListViewController>().AddSlideWithTemplate();
            Manager.SetSelectedSlideIdentifier(Manager.Collection.OrderedData.Last().Id);
            AddWatermark(path);
            Manager.SetSelectedSlideIdentifier(Manager.Collection.OrderedData.First().Id);
            // One event serves for click and drag, with a move of (100, 50).
            var drag = new PointerEventData(EventSystem.current) { delta = new Vector2(100, 50) };
            // The first watermark is selected and the group toggle turned on before dragging.
            first.OnPointerClick(drag);
            At<Toggle>("ElementsPanel/WatermarkSettings/AllWatermarksToggle").isOn = true;
            first.OnBeginDrag(drag);
            first.OnDrag(drag);
            first.OnEndDrag(drag);
            // After Save(false) the presentation is reopened from its id, and the other slide's
            // watermark is read back at (100, 50).
            presentation.Save(false);

            SlideEditorTests.Open(new Presentation(presentation.Id));
            var second = Manager.Collection.AllSlideControllers.Last().Watermark.transform.localPosition;
            Assert.Equal(100, second.x, 3);
            Assert.Equal(50, second.y, 3);
        }

        [Fact]
        public void SelectingAnotherPicturesWatermarkLeavesTheOthersAsTheyStand()
        {
            Open();
            var first = AddWatermark(Png("red", 80, 60, Color.red));
            Object.FindObjectOfType<EditListViewController>().AddSlideWithTemplate();
            Manager.SetSelectedSlideIdentifier(Manager.Collection.OrderedData.Last().Id);
            var second = AddWatermark(Png("blue", 40, 80, Color.blue));
            // The second watermark gets its own position of (-20, -10) and is clicked.
            second.ApplyData(new EditingFrame.TransformData(second.TransformData) { RectPosition = new Vector2(-20, -10) });
            second.OnPointerClick(new PointerEventData(EventSystem.current));
            // The first watermark's transform is kept for the comparison below.
            var before = first.TransformData;
            Manager.SetSelectedSlideIdentifier(Manager.Collection.OrderedData.First().Id);
            first.OnPointerClick(new PointerEventData(EventSystem.current));
            At<Toggle>("ElementsPanel/WatermarkSettings/AllWatermarksToggle").isOn = true;
            Manager.SetSelectedSlideIdentifier(Manager.Collection.OrderedData.Last().Id);
            // Clicking the second watermark by its path, with the group on, must select it without
            // copying size or position from one watermark to the other.
            new Commands().Run("call Canvas/SlideArea/Watermarks/WatermarkLayer/Watermark pointerclick", 0);
            Headless.Frames(2);
            Assert.Same(second, Manager.SelectedObject);
            Assert.Equal(before.Width, first.TransformData.Width, 3);
            Assert.Equal(before.Height, first.TransformData.Height, 3);
            Assert.Equal(before.RectPosition, first.TransformData.RectPosition);
            Assert.Equal(-20, second.TransformData.RectPosition.x, 3);
            Assert.Equal(-10, second.TransformData.RectPosition.y, 3);
        }

        [Fact]
        public void WebTabIsOffAndLockedWithoutAgency()
        {
            Open();
            Elements.AddImage();
            Headless.Frames(2);
            var web = At<Toggle>(Window + "Tabs/WebLibraryToggle");
            // Without agency in the stored account data the web tab is off and locked, and the
            // local list shows.
            Assert.False(web.isOn);
            Assert.False(web.interactable);
            Assert.False(At<Transform>(Window + "WebPanel").gameObject.activeSelf);
            Assert.True(At<Transform>(Local.TrimEnd('/')).gameObject.activeInHierarchy);
            var window = At<MediaLibraryWindow>(Window.TrimEnd('/')).gameObject;
            // Invoking the web handlers directly through Commands throws InvalidOperationException
            // and leaves the web panel hidden.
            Assert.Throws<InvalidOperationException>(() => new Commands().Call(window, "OnWebLibraryToggle", new List<string> { "true" }));
            Assert.Throws<InvalidOperationException>(() => new Commands().Call(window, "OnWebLibrarySettingsButtonClick", new List<string>()));
            Assert.False(At<Transform>(Window + "WebPanel").gameObject.activeSelf);
        }

        [Fact]
        public void SavedImagesAndWatermarksComeBackWithTheirTexturesAndOpacity()
        {
            var presentation = Open();
            Elements.AddImage();
            Import(Png("photo", 64, 32, Color.red), 1).AddToSlide();
            var image = (ImageElement) Manager.AllElements.Last();
            // The picture is moved to (100, 50) so that its position can be compared after
            // reopening.
            image.ApplyData(new EditingFrame.TransformData(image.TransformData) { RectPosition = new Vector2(100, 50) });
            var watermark = AddWatermark(Png("mark", 16, 16, Color.green));
            Manager.SelectedObject = watermark;
            // Opacity 0.25 is committed through pointer-up, as a drag would commit it.
            At<Slider>("ElementsPanel/WatermarkSettings/OpacitySlider").value = 0.25f;
            At<WatermarkElementConfiguration>("ElementsPanel/WatermarkSettings").OnPointerUpFromOpacitySlider();
            // Texture ids are read from the element data; after Save(true) both are in the
            // presentation's container.
            var ids = new[] { ((ImageElementData) image.Data).TextureIdentifier, ((ImageElementData) watermark.Data).TextureIdentifier };
            presentation.Save(true);
            Assert.All(ids, id => Assert.True(presentation.Container.Contains<Texture2D>(id)));

            // A new Presentation built from the id, so everything checked next comes from what was
            // saved.
            SlideEditorTests.Open(new Presentation(presentation.Id));
            var images = Manager.SelectedSlide.ElementList.OfType<ImageElement>().ToArray();
            // Watermarks are ImageElements too, so the ordinary picture is the one that isn't a
            // WatermarkElement.
            var restored = images.Single(element => !(element is WatermarkElement));
            Assert.Equal(64, restored.Image.width);
            Assert.Equal(new Vector2(100, 50), restored.TransformData.RectPosition);
            var mark = Manager.SelectedSlide.Watermark;
            Assert.Equal(0.25f, ((WatermarkElementData) mark.Data).Opacity, 3);
            Assert.Equal(0.25f, mark.TheImage.color.a, 3);
            Assert.Equal(16, mark.Image.width);
        }
    

        [Fact]
        public void WebTabWithAgencyTestsTheKeySearchesSavesAndPlacesAPicture()
        {
            // A catalogue folder with one 700 × 660 dog photo and its JSON entry feeds a local
            // server that accepts the key "key".
            var catalogue = Path.Combine(Headless.DataFolder, "images-catalogue");
            Directory.CreateDirectory(catalogue);
            var dog = new Texture2D(700, 660).EncodeToPNG();
            File.WriteAllBytes(Path.Combine(catalogue, "dog.png"), dog);
            File.WriteAllText(Path.Combine(catalogue, "catalogue.json"), "[{\"file\":\"dog.png\",\"type\":\"photo\",\"tags\":\"dog\"}]");
            using var server = new PixabayServer(catalogue, "key");
            // Sends the program's requests for the service to the local server.
            Environment.SetEnvironmentVariable("TELNEMEX_HOSTS", server.HostEntries);
            // No key is stored, and account data with agency is stored under "paid"; the finally
            // block removes it again, since storage outlives the test.
            Configuration.MainStorage.Remove<PixabayKey>();
            Configuration.MainStorage.Put(new AuthData { HasAgency = true }, "paid");
            try
            {
                var presentation = Open();
                Elements.AddImage();
                Headless.Frames(2);
                var window = At<MediaLibraryWindow>(Window.TrimEnd('/'));
                // With agency the web tab starts selected, on its login view because no key is
                // stored.
                Assert.True(At<Toggle>(Window + "Tabs/WebLibraryToggle").isOn);
                Assert.True(At<Transform>(Window + "WebPanel/WebLogin").gameObject.activeInHierarchy);
                Assert.Empty(UploadTests.Alerts());

                // The end of the key's edit presses Connect (FinishInput).
                TextTests.Type(At<InputField>(Window + "WebPanel/WebLogin/ApiKeyField"), "wrong");
                // The wrong key gives an error alert starting with the 400 code, and the login
                // view stays.
                Assert.StartsWith("Error|[ERROR 400]", CloseAlert());
                Assert.True(At<Transform>(Window + "WebPanel/WebLogin").gameObject.activeInHierarchy);
                TextTests.Type(At<InputField>(Window + "WebPanel/WebLogin/ApiKeyField"), "key");
                // The valid key switches to the image list.
                Headless.Until(() => At<Transform>(Window + "WebPanel/WebImageList").gameObject.activeInHierarchy);

                window.OnSearchWebList();
                Assert.Equal("Warning|Search field can't be empty", CloseAlert());
                At<InputField>(Window + "WebPanel/WebImageList/SearchField").text = "dog";
                window.OnSearchWebList();
                var content = At<Transform>(Window + "WebPanel/WebImageList/Content");
                // Waits for the single dog cell and its thumbnail, kept in Pixabay storage under
                // "thumb-pixabay-1".
                Headless.Until(() => content.GetComponentsInChildren<MediaLibraryWebElement>().Length == 1
                                     && Configuration.PixabayStorage.Contains<Texture2D>("thumb-pixabay-1"));
                var cell = content.GetComponentsInChildren<MediaLibraryWebElement>().Single();

                var saved = Path.Combine(Headless.DataFolder, "saved-dog.png");
                // Save As writes the whole file; its length must match the catalogue PNG.
                StandaloneFileBrowser.Answers.Enqueue(saved);
                cell.SaveAs();
                Headless.Until(() => File.Exists(saved) && File.ReadAllBytes(saved).Length == dog.Length);

                // Placing the cell adds the 700-wide picture to the slide, stores it in both the
                // presentation container and Pixabay storage, and closes the window.
                cell.AddToSlide();
                Headless.Until(() => Manager.AllElements.LastOrDefault() is ImageElement);
                Assert.Equal(700, ((ImageElement) Manager.AllElements.Last()).Image.width);
                Assert.True(presentation.Container.Contains<Texture2D>("pixabay-1"));
                Assert.True(Configuration.PixabayStorage.Contains<Texture2D>("pixabay-1"));
                Assert.False(window.gameObject.activeSelf);
            }
            finally
            {
                // Takes away the agency account data so later tests start without it.
                Configuration.MainStorage.Remove<AuthData>("paid");
            }
        }
    }
}
