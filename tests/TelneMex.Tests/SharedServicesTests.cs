/*
 * Exercises services shared across the editor: file-backed object containers and their change
 * listeners, the layered main storage, the undo controller with its Ctrl+Z hotkeys, alert dialogs,
 * Escape routing between windows, and the font manager. StoredNote and SpecialNote are small
 * serializable payloads whose fields cover the kinds of values a container has to round-trip.
 * Recorder turns listener callbacks into strings so the order of notifications can be asserted.
 * Each container test writes into its own fresh folder from NewFolder, and most tests start from
 * Headless.Reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.Core.Data.Containers;
using TelneMex.TemplateClub;
using TelneMex.UI.Alerts;
using TelneMex.Utils.WindowManager;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace TelneMex.Tests
{
    /// <summary>
    /// Payload covering plain, struct, list and dictionary fields plus a property with a private
    /// setter; the round-trip test checks each of them after reading back from disk.
    /// </summary>
    [Serializable]
    public class StoredNote
    {
        public string Text;
        public DateTime When;
        public Color Tint;
        public List<int> Numbers = new List<int>();
        public Dictionary<string, string> Tags = new Dictionary<string, string>();
        /// <summary>
        /// Only Hide can set this; the value 7 coming back after a reopen shows the container
        /// writes and restores it despite the private setter.
        /// </summary>
        public int Hidden { get; private set; }

        public void Hide(int value) => Hidden = value;
    }

    [Serializable]
    public class SpecialNote : StoredNote
    {
        /// <summary>
        /// Stored while declared as StoredNote, so reading it back as SpecialNote shows the runtime
        /// class is kept in storage.
        /// </summary>
        public bool IsSpecial;
    }

    public class SharedServicesTests
    {
        /// <summary>
        /// Subscribed for StoredNote only, so puts of other types, such as the texture below, add
        /// no entry.
        /// </summary>
        private class Recorder : BasicContainerListener
        {
            public readonly List<string> Events = new List<string>();
            public override void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value) => Events.Add("added " + key);
            public override void ObjectWasModified<TKey, TValue>(object sender, TKey key, TValue value) => Events.Add("modified " + key);
            public override void ObjectWasRemoved<TKey>(object sender, TKey key, Type type) => Events.Add("removed " + key);
        }

        /// <summary>
        /// Each call names a new folder by a fresh GUID under the headless data folder, so
        /// containers from separate tests never share files.
        /// </summary>
        private static string NewFolder() => Path.Combine(Headless.DataFolder, "containers", Guid.NewGuid().ToString("N"));

        [Fact]
        public void StoredObjectsSurviveRestartAndTellListeners()
        {
            Headless.Reset();
            var folder = NewFolder();
            var container = new FileSystemContainer(folder);
            var recorder = new Recorder();
            container.SubscriberManager.Subscribe<StoredNote>(recorder);

            var note = new StoredNote { Text = "a", When = new DateTime(2020, 5, 6, 7, 8, 9), Tint = Color.red, Numbers = { 1, 2 }, Tags = { ["k"] = "v" } };
            note.Hide(7);
            // The first Put of a key reports added, a second Put of the same key reports modified,
            // and Remove reports removed, giving the four events asserted below in call order.
            container.Put(note, "n1");
            note.Text = "b";
            container.Put(note, "n1");
            container.Put(new StoredNote { Text = "gone" }, "n2");
            container.Remove<StoredNote>("n2");
            // A 3×2 texture with one green pixel checks image data, which is stored as PNG rather
            // than JSON.
            var texture = new Texture2D(3, 2);
            texture.SetPixel(1, 1, Color.green);
            texture.Apply();
            container.Put(texture, "pic");

            Assert.Equal(new[] { "added n1", "modified n1", "added n2", "removed n2" }, recorder.Events);
            // Files land under the folder, then a subfolder named by the full type name, then the
            // key with a .json or .png extension.
            Assert.True(File.Exists(Path.Combine(folder, typeof(StoredNote).ToString(), "n1.json")));
            Assert.True(File.Exists(Path.Combine(folder, typeof(Texture2D).ToString(), "pic.png")));

            // A second container on the same folder shares nothing in memory with the first, so
            // these reads come from disk.
            var reopened = new FileSystemContainer(folder);
            var read = reopened.Get<StoredNote>("n1");
            Assert.Equal("b", read.Text);
            Assert.Equal(note.When, read.When);
            Assert.Equal(Color.red, read.Tint);
            Assert.Equal(new[] { 1, 2 }, read.Numbers);
            Assert.Equal("v", read.Tags["k"]);
            Assert.Equal(7, read.Hidden);
            // Query lists only keys still present, so the removed n2 is absent.
            Assert.Equal(new[] { "n1" }, reopened.Query<StoredNote>());
            var picture = reopened.Get<Texture2D>("pic");
            Assert.Equal(3, picture.width);
            // GetPixels32 is row-major, so pixel (1,1) in a texture 3 wide sits at index 1*3+1 =
            // 4.
            Assert.Equal((Color32) Color.green, picture.GetPixels32()[1 * 3 + 1]);
        }

        [Fact]
        public void ValueReadAsObjectComesBackAsItsOwnClass()
        {
            var folder = NewFolder();
            // Put is told the value is a StoredNote while the object is a SpecialNote.
            new FileSystemContainer(folder).Put<string, StoredNote>(new SpecialNote { IsSpecial = true }, "s");
            var reopened = new FileSystemContainer(folder);
            // Asking for an object with the StoredNote type still yields a SpecialNote, so the
            // stored runtime type wins over the requested one.
            var read = reopened.Get<string, object>("s", typeof(StoredNote));
            Assert.True(Assert.IsType<SpecialNote>(read).IsSpecial);
        }

        [Fact]
        public void MainStorageLayersLocalCacheOverReadOnlyDefaults()
        {
            var local = NewFolder();
            var defaults = NewFolder();
            new FileSystemContainer(defaults).Put(new StoredNote { Text = "default" }, "d");
            // Main storage is built from a network endpoint, a writable local cache and a
            // read-only defaults folder; this test exercises only the two folders.
            var storage = new TemplateClubContainer(new Uri("https://club.templates.example/api"),
                new FileSystemContainer(local), new ImmutableFileSystemContainer(defaults));

            // A key that exists only in the defaults is visible through the layered storage.
            Assert.True(storage.Contains<StoredNote>("d"));
            Assert.Equal("default", storage.Get<StoredNote>("d").Text);
            // Writing goes to the local cache and then shadows the default on reads, while the
            // defaults folder keeps its old value, as checked three lines down.
            storage.Put(new StoredNote { Text = "local" }, "d");
            Assert.Equal("local", storage.Get<StoredNote>("d").Text);
            // Query does not repeat a key that is present in both layers.
            Assert.Equal(new[] { "d" }, storage.Query<StoredNote>());
            Assert.Equal("default", new FileSystemContainer(defaults).Get<StoredNote>("d").Text);
            // The read-only container refuses both Put and Remove with NotSupportedException.
            Assert.Throws<NotSupportedException>(() => new ImmutableFileSystemContainer(defaults).Put(new StoredNote(), "x"));
            Assert.Throws<NotSupportedException>(() => new ImmutableFileSystemContainer(defaults).Remove<StoredNote>("d"));
            // A key missing from every layer ends in an IOException or one of its subclasses.
            Assert.ThrowsAny<IOException>(() => storage.Get<StoredNote>("missing"));

            // The configured main storage writes its local layer into LocalCache under the data
            // folder; the note is removed again at the end of the test.
            Assert.IsType<TemplateClubContainer>(Configuration.MainStorage);
            Configuration.MainStorage.Put(new StoredNote { Text = "main" }, "m");
            Assert.True(File.Exists(Path.Combine(Headless.DataFolder, "LocalCache", typeof(StoredNote).ToString(), "m.json")));
            Configuration.MainStorage.Remove<StoredNote>("m");
        }

        [Fact]
        public void CtrlZUndoesLastStepAndCtrlShiftZRedoesIt()
        {
            Headless.Reset();
            // Reset clears the scene, so the event system and the hotkey manager are created here
            // before any key is pressed.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("HotKeys").AddComponent<HotKeysManager>();
            var log = new List<string>();
            var undo = UndoController.Singleton;
            undo.Add(() => log.Add("undo single"), () => log.Add("redo single"));
            // Steps added between BeginGroup and FinishGroup form one undo step, undone in reverse
            // order: "undo 2" and then "undo 1".
            undo.BeginGroup();
            undo.Add(() => log.Add("undo 1"), () => log.Add("redo 1"));
            undo.Add(() => log.Add("undo 2"), () => log.Add("redo 2"));
            undo.FinishGroup();
            // Seven frames pass before the first press. The assertions show that a press one frame
            // after another is ignored (the log stays at two entries), while a press six frames
            // later is handled.
            Headless.Frames(7);

            Input.PressKey("z", EventModifiers.Control);
            Headless.Frames(1);
            Assert.Equal(new[] { "undo 2", "undo 1" }, log);
            Input.PressKey("z", EventModifiers.Control);
            Headless.Frames(1);
            Assert.Equal(2, log.Count);
            Headless.Frames(6);
            Input.PressKey("z", EventModifiers.Control);
            Headless.Frames(7);
            Assert.Equal("undo single", log.Last());
            Input.PressKey("z", EventModifiers.Control | EventModifiers.Shift);
            Headless.Frames(7);
            Assert.Equal("redo single", log.Last());

            // With hotkeys disabled Ctrl+Z does nothing; they are switched back on at the end.
            HotKeysManager.SetEnabled(false);
            Input.PressKey("z", EventModifiers.Control);
            Headless.Frames(1);
            Assert.Equal("redo single", log.Last());
            HotKeysManager.SetEnabled(true);
        }

        [Fact]
        public void UndoRecordsNothingWhileDisabledAndFailedActionsAreNotKept()
        {
            var undo = UndoController.Singleton;
            var value = 0;
            // ExecuteAction runs the action and records it together with its undo.
            undo.ExecuteAction(() => value = 1, () => value = 0);
            // While the controller is disabled, this step is not recorded.
            undo.SetEnabled(false);
            undo.ExecuteAction(() => value = 2, () => value = 1);
            undo.SetEnabled(true);
            Exception seen = null;
            // A throwing action with an error callback passes the exception to the callback
            // instead of throwing, and is not kept; without a callback the exception reaches the
            // caller.
            undo.ExecuteAction(() => throw new InvalidOperationException(), () => value = -1, e => seen = e);
            Assert.IsType<InvalidOperationException>(seen);
            Assert.Throws<InvalidOperationException>(() => undo.ExecuteAction(() => throw new InvalidOperationException(), () => { }));
            // Trace: neither the disabled step nor the two failed ones were kept, so the single
            // Undo runs the first step's undo and value ends at 0 rather than -1.
            undo.Undo();
            Assert.Equal(0, value);
        }

        [Fact]
        public void AlertButtonRunsItsCallbackAndClosesTheAlert()
        {
            Headless.Reset();
            var answer = "";
            // SetText fills {0} with its argument, so "Sure {0}?" with "now" shows as "Sure now?".
            Alert.Build(AlertType.YesNo).SetTitle("Question").SetText("Sure {0}?", "now")
                .SetFirstButtonCallback(() => answer = "yes").SetSecondButtonCallback(() => answer = "no").Display();
            // The alert is found by name among the root objects; a YesNo alert carries two
            // buttons.
            var alert = Engine.RootObjects.Single(go => go.name == "Alert");
            Assert.Equal(2, alert.GetComponentsInChildren<UnityEngine.UI.Button>().Length);
            Assert.Contains(alert.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "Sure now?");

            // The first button runs the first callback, and the alert is gone from the root
            // objects one frame later.
            alert.GetComponent<AlertWindow>().OnFirstButtonClick();
            Headless.Frames(1);
            Assert.Equal("yes", answer);
            Assert.DoesNotContain(Engine.RootObjects, go => go.name == "Alert");
        }

        /// <summary>
        /// Counts the Escape presses routed to this window.
        /// </summary>
        private class KeyWindow : UiWindow
        {
            public int Escapes;
            public override void OnEscKeyCode() => Escapes++;
        }

        [Fact]
        public void EscReachesOnlyTheMostRecentlyShownWindow()
        {
            Headless.Reset();
            var first = new GameObject("First").AddComponent<KeyWindow>();
            var second = new GameObject("Second").AddComponent<KeyWindow>();
            // Escape goes only to the window shown last; once that window is hidden, the earlier
            // one receives the next press.
            first.ShowWindow();
            second.ShowWindow();
            Input.PressKey("Escape");
            Headless.Frames(1);
            Assert.Equal((0, 1), (first.Escapes, second.Escapes));
            second.HideWindow();
            Input.PressKey("Escape");
            Headless.Frames(1);
            Assert.Equal((1, 1), (first.Escapes, second.Escapes));
            first.HideWindow();
        }

        [Fact]
        public void FontManagerListsFontsAndFindsThemIgnoringCase()
        {
            Headless.Reset();
            var fonts = FontManager.Singleton;
            // The manager offers 22 font sizes. GetFont matches names regardless of case and
            // returns a fallback font for a name it doesn't know.
            Assert.Equal(22, fonts.FontSize.Count);
            Assert.Contains(fonts.ListOfFonts, f => f.name == "Verdana");
            Assert.Equal("Verdana", fonts.GetFont("VERDANA").name);
            Assert.Equal("Arial", fonts.GetFont("no such font").name);
        }
    }
}
