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
        public void TypedSetReachesNegativeNumberBlocker()
        {
            Headless.Reset();
            var go = new GameObject("Field");
            var field = go.AddComponent<InputField>();
            var blocker = go.AddComponent<NegativeNumberBlocker>();
            field.onValueChanged.AddPersistentListener(blocker, nameof(NegativeNumberBlocker.OnValueChanged));

            Commands.Set(Commands.Find("Field", true), "-12");
            Assert.Equal("12", field.text);
            Commands.Set(go, "7");
            Assert.Equal("7", field.text);
            Commands.Set(go, "");
            Assert.Equal("", field.text);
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
