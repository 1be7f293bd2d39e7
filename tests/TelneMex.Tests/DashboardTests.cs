/*
 * Runs the Dashboard scene headlessly under xUnit. Each test seeds presentations on disk through
 * PresentationManager, boots the player with Start, and then acts on scene objects. It finds them
 * by hierarchy path and uses Commands to invoke methods or set values, or presses keys. Afterwards
 * it checks the tile grid, the dialogs and what was written to disk. Grid children are named by
 * presentation id, so tile names and ids can be compared directly. Opening a project is detected
 * by the Dashboard root object disappearing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using SFB;
using TelneMex.Core.Data;
using TelneMex.Core.Data.Containers;
using TelneMex.Models.Presentations;
using TelneMex.Player;
using TelneMex.Presentations;
using TelneMex.UI.Dashboard;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TelneMex.Tests
{
    public class DashboardTests
    {
        /// <summary>
        /// Hierarchy paths of the scene objects these tests use most; they are passed to Find,
        /// which resolves them from the scene roots.
        /// </summary>
        private const string Grid = "Dashboard/Scroll/Viewport/Content";
        private const string Panel = "Dashboard/ControllPanelController/controllPanel";
        private const string RenameField = "Dashboard/RenameController/renameWindow/newProjectNameInputField";
        private const string CreateWindow = "Dashboard/CreateProjectController/_createProjectWindow";

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. It empties the
        /// presentation store and drops any file-browser answers queued by an earlier test.
        /// </summary>
        public DashboardTests()
        {
            if (Directory.Exists(Configuration.PresentationPath)) Directory.Delete(Configuration.PresentationPath, true);
            // With nothing queued, file dialogs give no choice: the first OnExport and OnImport
            // calls below rely on this and expect nothing to happen.
            StandaloneFileBrowser.Answers.Clear();
        }

        /// <summary>
        /// Creates a presentation, overwrites its tags and saves the brief again; it returns the
        /// new id. The id is read right after CreateEmptyPresentation, so the code relies on the
        /// callback having run before that call returns. Passing no tags stores an empty tag
        /// string.
        /// </summary>
        private static string Project(string name, string tags = "")
        {
            string id = null;
            PresentationManager.CreateEmptyPresentation(name, created => id = created);
            var brief = PresentationManager.GetBrief(id);
            brief.TagString = tags;
            PresentationManager.SaveBrief(id, brief);
            return id;
        }

        /// <summary>The player's start: first scene, Preload, Dashboard.</summary>
        private static void Start()
        {
            // Waits for a root named Dashboard, then lets one further frame pass before the test
            // starts acting on it.
            Headless.Load(Scenes.First);
            Headless.Until(() => Engine.RootObjects.Any(r => r.name == "Dashboard"));
            Headless.Frames(1);
        }

        private static GameObject Find(string path) => Commands.Find(path, false);
        /// <summary>
        /// A fresh Commands is built for every call, and the string arguments are handed over as a
        /// list.
        /// </summary>
        private static void Call(string path, string method, params string[] args) => new Commands().Call(Find(path), method, args.ToList());
        private static void Set(string path, string value) => Commands.Set(Find(path), value);
        private static string Label(string path) => Find(path).GetComponent<Text>().text;
        private static bool Shown(string path) => Find(path).activeInHierarchy;
        /// <summary>
        /// Returns the names of only the active direct children of the grid, in sibling order.
        /// Tiles hidden by a search therefore drop out, and the order reflects how the grid is
        /// arranged.
        /// </summary>
        private static List<string> Tiles() =>
            Find(Grid).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToList();

        /// <summary>
        /// The two frames let the key press be handled before the caller asserts on its effect.
        /// </summary>
        private static void Key(string key)
        {
            Input.PressKey(key);
            Headless.Frames(2);
        }

        /// <summary>
        /// Opens a tile's extra menu, checks that the control panel appeared, and then invokes the
        /// given action on that panel.
        /// </summary>
        private static void Menu(string id, string action)
        {
            Call(Grid + "/" + id, "OnExtraButtonClick");
            Assert.True(Shown(Panel));
            Call(Panel, action);
        }

        /// <summary>
        /// True once no root object is named Dashboard; tests wait on this after opening a project.
        /// </summary>
        private static bool InWorkingRegion() => Engine.RootObjects.All(r => r.name != "Dashboard");

        [Fact]
        public void StartShowsOneTilePerProjectInCreationOrder()
        {
            // Trip gets an 8×4 thumbnail and Work none. The no-brief folder has no brief, so it
            // must yield no tile, leaving exactly [trip, work] in creation order.
            var trip = Project("Trip", "summer");
            PresentationManager.GetPresentationContainer(trip).Put(new Texture2D(8, 4), "thumb");
            var work = Project("Work");
            Directory.CreateDirectory(PresentationManager.GetPresentationRootPath("no-brief"));

            Start();

            Assert.Equal(new[] { trip, work }, Tiles());
            Assert.Equal("Trip", Label(Grid + "/" + trip + "/nameText"));
            Assert.Equal("summer", Label(Grid + "/" + trip + "/tagText"));
            Assert.Equal(8, Find(Grid + "/" + trip + "/thumbImage").GetComponent<RawImage>().texture.width);
            Assert.Null(Find(Grid + "/" + work + "/thumbImage").GetComponent<RawImage>().texture);
            // Start-up also sets the target frame rate to 30 and keeps the Loader singleton among
            // the root objects.
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Contains(Engine.RootObjects, r => r.GetComponent<Loader>() == Loader.Instance);
        }

        [Fact]
        public void CreateRefusesBlankNameThenMakesProjectAndOpensIt()
        {
            // An existing "My Project" makes the window suggest "My Project (1)" as the new name.
            Project("My Project");
            Start();
            Call("Dashboard/ControllGroupController", "OnCreateNewProject");
            Assert.Equal("My Project (1)", Find(CreateWindow + "/_projectNameInputField").GetComponent<InputField>().text);
            Call(CreateWindow, "OnCancel");
            Assert.False(Shown(CreateWindow));

            Call("Dashboard/ControllGroupController", "OnCreateNewProject");
            // A name of only spaces counts as blank: an alert appears and the store still holds
            // the single seeded presentation.
            Set(CreateWindow + "/_projectNameInputField", "  ");
            Call(CreateWindow, "OnCreate");
            Assert.Equal("Please enter the name for the new presentation.", Label("Alert/Text"));
            Call("Alert", "OnFirstButtonClick");
            Assert.Single(PresentationManager.GetPresentationIds());

            Set(CreateWindow + "/_projectNameInputField", "Trip");
            Set(CreateWindow + "/_createFromStratchToggle", "false");
            Set(CreateWindow + "/_kineticStyleToggle", "true");
            // Return submits the window with the current toggles: not from scratch, with kinetic
            // style on.
            Key("Return");
            Headless.Until(InWorkingRegion);

            // Ids come back in creation order, so the last one is the presentation just created.
            var id = PresentationManager.GetPresentationIds().Last();
            Assert.Equal(id, Presentation.Current.Id);
            Assert.True(Presentation.Current.IsKineticModeEnabled);
            // Reads through a new container over the folder, so the asserts check what reached
            // disk rather than in-memory state.
            var stored = new FileSystemContainer(PresentationManager.GetPresentationRootPath(id));
            Assert.Equal("Trip", stored.Get<PresentationBrief>().Name);
            Assert.Equal("TextTypePaste", stored.Get<DesignSettingsData>().TypeTextStyle);
            Assert.True(stored.Contains<Presentation.InternalData>());
        }

        [Fact]
        public void ClickingTileOpensItsProject()
        {
            var id = Project("Trip");
            Start();
            Call(Grid + "/" + id, "OnClick");
            Headless.Until(InWorkingRegion);
            Assert.Equal(id, Presentation.Current.Id);
        }

        [Fact]
        public void RenameStoresNameRefusesBlankAndEscCancels()
        {
            var id = Project("Trip");
            Start();
            Menu(id, "OnRename");
            Assert.False(Shown(Panel));
            Assert.Equal("Trip", Find(RenameField).GetComponent<InputField>().text);
            // A single space is refused with an alert. After it is dismissed, Escape closes the
            // window and the stored name stays "Trip".
            Set(RenameField, " ");
            Key("Return");
            Assert.Equal("Incorrect project name", Label("Alert/Text"));
            Call("Alert", "OnFirstButtonClick");
            Key("Escape");
            Assert.False(Shown(RenameField));
            Assert.Equal("Trip", PresentationManager.GetBrief(id).Name);

            // A valid name updates the tile label and the brief file on disk.
            Menu(id, "OnRename");
            Set(RenameField, "Beach");
            Key("Return");
            Assert.False(Shown(RenameField));
            Assert.Equal("Beach", Label(Grid + "/" + id + "/nameText"));
            Assert.Equal("Beach", new FileSystemContainer(PresentationManager.GetPresentationRootPath(id)).Get<PresentationBrief>().Name);
        }

        [Fact]
        public void ScrollingTileHidesMenu()
        {
            var id = Project("Trip");
            Start();
            // Scrolling after the menu is open must hide both the panel and its mask.
            Call(Grid + "/" + id, "OnExtraButtonClick");
            Call(Grid + "/" + id, "OnScroll");
            Assert.False(Shown(Panel));
            Assert.False(Shown("Dashboard/ControllPanelController/controllPanelMask"));
        }

        [Fact]
        public void DuplicateCopiesFolderUnderNewIdWithSameName()
        {
            var id = Project("Trip", "summer");
            // An extra file in the folder shows that the whole folder is copied, not only the
            // brief.
            File.WriteAllText(Path.Combine(PresentationManager.GetPresentationRootPath(id), "fvsl.json"), "[]");
            Start();
            Menu(id, "OnDuplicate");

            // The copy is the only tile whose id differs from the source.
            var copy = Tiles().Single(t => t != id);
            Assert.Equal("Trip", Label(Grid + "/" + copy + "/nameText"));
            var brief = PresentationManager.GetBrief(copy);
            Assert.Equal("summer", brief.TagString);
            // Name and tags carry over, but the copy gets a later creation time of its own.
            Assert.True(brief.CreationDateTime > PresentationManager.GetBrief(id).CreationDateTime);
            Assert.True(File.Exists(Path.Combine(PresentationManager.GetPresentationRootPath(copy), "fvsl.json")));
        }

        [Fact]
        public void DeleteRemovesFolderAndTile()
        {
            var id = Project("Trip");
            var other = Project("Work");
            Start();
            Menu(id, "OnDelete");
            // One frame passes before checking, so the tile removal is complete.
            // IsPresentationExists is queried by name here, not by id.
            Headless.Frames(1);
            Assert.Equal(new[] { other }, Tiles());
            Assert.False(Directory.Exists(PresentationManager.GetPresentationRootPath(id)));
            Assert.False(PresentationManager.IsPresentationExists("Trip"));
        }

        [Fact]
        public void ExportedPackageImportsAsNewTile()
        {
            // Builds a project with tags, a thumbnail and an audio file, then round-trips it
            // through a .vsl package. File.Delete on a missing file does not throw, so a package
            // left over from an earlier run is simply cleared.
            var id = Project("Trip", "summer");
            var root = PresentationManager.GetPresentationRootPath(id);
            PresentationManager.GetPresentationContainer(id).Put(new Texture2D(8, 4), "thumb");
            Directory.CreateDirectory(Path.Combine(root, "AudioLibrary"));
            File.WriteAllText(Path.Combine(root, "AudioLibrary", "a.ogg"), "x");
            var package = Path.Combine(Headless.DataFolder, "trip.vsl");
            File.Delete(package);
            Start();

            // With no queued answer the export is abandoned and no package is written.
            Menu(id, "OnExport");
            Assert.False(File.Exists(package));
            StandaloneFileBrowser.Answers.Enqueue(package);
            Menu(id, "OnExport");
            // Package entry names use forward slashes, and subfolders such as AudioLibrary are
            // kept.
            Assert.Contains("AudioLibrary/a.ogg", ZipFile.Read(package).EntryFileNames);
            // Deleting the source first means the imported project is the only tile afterwards.
            Menu(id, "OnDelete");
            Headless.Frames(1);

            // An import without a chosen file adds nothing.
            Call("Dashboard/ControllGroupController", "OnImport");
            Assert.Empty(Tiles());
            StandaloneFileBrowser.Answers.Enqueue(package);
            Call("Dashboard/ControllGroupController", "OnImport");
            var imported = Tiles().Single();
            Assert.Equal("Trip", Label(Grid + "/" + imported + "/nameText"));
            Assert.Equal("summer", Label(Grid + "/" + imported + "/tagText"));
            Assert.Equal(8, Find(Grid + "/" + imported + "/thumbImage").GetComponent<RawImage>().texture.width);
            Assert.True(File.Exists(Path.Combine(PresentationManager.GetPresentationRootPath(imported), "AudioLibrary", "a.ogg")));
        }

        [Fact]
        public void TagsAreEditedInRenameWindowAndStored()
        {
            // Tags share the rename window's field. Saving them changes only the tag text; the
            // name stays "Trip".
            var id = Project("Trip", "beach");
            Start();
            Menu(id, "OnTagsClick");
            Assert.Equal("beach", Find(RenameField).GetComponent<InputField>().text);
            Set(RenameField, "beach summer");
            Key("Return");
            Assert.Equal("beach summer", Label(Grid + "/" + id + "/tagText"));
            Assert.Equal("Trip", Label(Grid + "/" + id + "/nameText"));
            Assert.Equal("beach summer", PresentationManager.GetBrief(id).TagString);
        }

        [Fact]
        public void SearchMatchesNameOrTagsIgnoringCase()
        {
            // "SUMMER" matches Trip through its tag "Summer" despite the case difference. "ea"
            // matches only Beach by name, and Trip's tag holds no "ea". An empty query shows all
            // three tiles again in creation order.
            var trip = Project("Trip", "Summer");
            var beach = Project("Beach");
            var work = Project("Work");
            Start();
            Call("Dashboard/ControllGroupController", "OnSearch", "SUMMER");
            Assert.Equal(new[] { trip }, Tiles());
            Call("Dashboard/ControllGroupController", "OnSearch", "ea");
            Assert.Equal(new[] { beach }, Tiles());
            Call("Dashboard/ControllGroupController", "OnSearch", "");
            Assert.Equal(new[] { trip, beach, work }, Tiles());
        }

        [Fact]
        public void GridReflowsColumnsAfterResize()
        {
            // Right after the resize call the grid still has 2 columns; it reaches 4 only after
            // four frames pass.
            Start();
            var grid = Find(Grid).GetComponent<GridLayoutGroup>();
            Call("Dashboard/GridContentManager", "OnRectTransformDimensionsChange");
            Assert.Equal(2, grid.constraintCount);
            Headless.Frames(4);
            Assert.Equal(4, grid.constraintCount);

            // Enables flexible spacing with a 100 minimum on the manager component, which brings
            // the grid down to 3 columns.
            Find("Dashboard/GridContentManager").GetComponent<GridContentManager>().Set("flexibleSpacing", true).Set("minSpacing", 100f);
            Call("Dashboard/GridContentManager", "OnRectTransformDimensionsChange");
            Headless.Frames(4);
            Assert.Equal(3, grid.constraintCount);
            // Three 275-wide columns in 1280 leave 455, split over two gaps: 227.5 each, checked
            // to 3 decimal places.
            Assert.Equal((1280 - 3 * 275) / 2f, grid.spacing.x, 3);
        }

        [Fact]
        public void LoadScenesListsScenesAndLoadsOne()
        {
            Start();
            // The scene list shows the first scene, then Preload, Dashboard, WorkingRegion,
            // TestAnimation and VideoDebug, in that order.
            Assert.Equal(new[] { Scenes.First, "Preload", "Dashboard", "WorkingRegion", "TestAnimation", "VideoDebug" },
                Find("LoadScenes/panel/parentForScenes").GetComponentsInChildren<Text>().Select(t => t.text));
            // Loading a scene hides the list panel, and one frame later a TestAnimation root
            // exists.
            Call("LoadScenes", "LoadScene", "TestAnimation");
            Headless.Frames(1);
            Assert.False(Shown("LoadScenes/panel"));
            Assert.NotNull(Find("TestAnimation"));
        }

        [Fact]
        public void TestAnimationPlaysClipAndGoesToFrame()
        {
            // Loads TestAnimation on its own, without Start. Its template is cloned once with the
            // label Intro, and clicking the clone plays the animation.
            Headless.Load("TestAnimation");
            Headless.Frames(1);
            var anim = Find("TestAnimation/anim").GetComponent<Animation>();
            Assert.Equal("Intro", Label("TestAnimation/parent/animTemplate(Clone)/Text"));
            Call("TestAnimation/parent/animTemplate(Clone)", "click");
            Assert.True(anim.isPlaying);

            // Console output is captured only around GoToFrame and restored in finally, even if
            // the call throws. GoToFrame must log the clip name and time 0.5, and stop playback.
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                Call("TestAnimation", "GoToFrame", "0.5");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("animation name: Intro, time: 0.5", log.ToString());
            Assert.False(anim.isPlaying);
        }
    }
}
