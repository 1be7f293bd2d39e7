using System.Linq;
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
            Headless.Reset();
            SceneManager.AddScene("Preload", () => new GameObject("PreloadReached"));
            SceneManager.LoadScene(Scenes.First);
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
            Assert.Equal(30, Application.targetFrameRate);
            var idleLock = PerformanceManager.CreateIdleLock();
            Assert.Equal(-1, Application.targetFrameRate);
            idleLock.Dispose();
            Assert.Equal(30, Application.targetFrameRate);
        }
    }
}
