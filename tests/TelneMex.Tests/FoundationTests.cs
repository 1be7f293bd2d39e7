/*
 * Four independent checks of start-up and core services, each driven frame by frame through
 * Headless: the first scene's font loader hands over to the Preload scene, the slide editor's
 * duration field drops a minus sign, the performance manager's frame cap is lifted while an idle
 * lock is held, and a zip container keeps a put and a removal across disposal and reopening.
 * Engine and storage state are process-wide, which is why the assembly runs its tests one at a
 * time.
 */
using System.IO;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.Core.Data.Containers;
using TelneMex.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace TelneMex.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void StartLoadsFirstSceneWhichAsksForPreload()
        {
            // Reset registers the player's scenes, so the "Preload" scene is added after it; the
            // marker object that scene creates shows that the hand-over happened.
            Headless.Reset();
            SceneManager.AddScene("Preload", () => new GameObject("PreloadReached"));
            SceneManager.LoadScene(Scenes.First);
            // After one frame the first scene's font loader exists; after two more it is gone and
            // the Preload marker is a root object.
            Headless.Frames(1);
            Assert.NotNull(Object.FindObjectOfType<DefaultFontLoader>());
            Headless.Frames(2);
            Assert.Null(Object.FindObjectOfType<DefaultFontLoader>());
            Assert.Contains(Engine.RootObjects, go => go.name == "PreloadReached");
        }

        [Fact]
        public void DurationFieldDropsAMinusSign()
        {
            SlideEditorTests.OpenNew();
            Media.Call("Canvas/Timeline/ChangeDuration", "click");
            const string minutes = "Canvas/Timeline/ChangeDurationWindow/BlockingMask/Minutes";
            Commands.Set(Media.Find(minutes), "-5");
            Assert.Equal("5", Media.Find(minutes).GetComponent<InputField>().text);
        }

        [Fact]
        public void PerformanceManagerCapsFramesAndIdleLockLiftsTheCap()
        {
            PerformanceManager.Initialize();
            // Initialize caps the rate at 30, a held idle lock sets -1 (Unity's platform default),
            // and disposing the lock brings back 30.
            Assert.Equal(30, Application.targetFrameRate);
            var idleLock = PerformanceManager.CreateIdleLock();
            Assert.Equal(-1, Application.targetFrameRate);
            idleLock.Dispose();
            Assert.Equal(30, Application.targetFrameRate);
        }

        [Fact]
        public void ZipContainerWritesASaveAndARemovalOnDisposeWithinTheArchiveDelay()
        {
            // A fresh archive name for each run, so no earlier archive is read.
            var zip = new System.Uri(Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".zip"));
            var container = new ZipContainer(zip);
            container.Put("text", "note");
            // Disposing right after the change and reopening a new container on the same path
            // shows that the put, and later the removal, reached the file.
            container.Dispose();
            container = new ZipContainer(zip);
            Assert.True(container.Contains<string>("note"));
            container.Remove<string, string>("note");
            container.Dispose();
            using (container = new ZipContainer(zip)) Assert.False(container.Contains<string>("note"));
        }
    }
}
