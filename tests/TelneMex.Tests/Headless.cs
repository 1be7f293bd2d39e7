using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelneMex.Tests
{
    /// <summary>
    /// Runs the engine stand-in for a test: one data folder per test process (Configuration reads its
    /// paths once), the player's scenes, and frames on the test's thread.
    /// </summary>
    public static class Headless
    {
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "telnemex-tests-" + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void Initialize()
        {
            Environment.SetEnvironmentVariable("TELNEMEX_DATA", DataFolder);
        }

        /// <summary>Destroys every object, registers the player's scenes and loads one of them.</summary>
        public static void Load(string scene)
        {
            Reset();
            SceneManager.LoadScene(scene);
            Frames(1);
        }

        public static void Reset()
        {
            Engine.BecomeMainThread();
            Engine.DestroyScene(true);
            Player.Scenes.Register();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.Step();
        }

        /// <summary>Runs frames until the condition holds (real time passes too, for workers and programs).</summary>
        public static void Until(Func<bool> condition, double timeoutSeconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("condition not reached");
                Engine.Step();
                Thread.Sleep(5);
            }
        }
    }
}
