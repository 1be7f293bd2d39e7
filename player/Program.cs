// The start: it does the engine's part. It registers the scenes, loads the first one and runs frames
// (about 30 a second, at most 60 when the frame cap is lifted) while it reads typed commands from standard
// input, one a line; file dialogs take their answer from the same input. It ends at "quit" or at the end
// of the input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SFB;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TelneMex.Player
{
    public static class Program
    {
        private static readonly BlockingCollection<string> Lines = new BlockingCollection<string>();

        public static int Main()
        {
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(Application.streamingAssetsPath, "..", "stubs", "Opener")) + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Scenes.Register();
            StandaloneFileBrowser.Ask = prompt =>
            {
                Console.WriteLine(prompt);
                return Lines.TryTake(out var answer, Timeout.Infinite) ? answer : "";
            };
            new Thread(ReadInput) { IsBackground = true }.Start();

            var commands = new Commands();
            var clock = Stopwatch.StartNew();
            double last = 0;
            SceneManager.LoadScene(0);
            while (true)
            {
                double now = clock.Elapsed.TotalSeconds;
                Engine.Step((float)Math.Min(now - last, 1.0 / 3));
                last = now;
                if (now >= commands.WaitUntil)
                {
                    if (Lines.TryTake(out var line))
                    {
                        if (!commands.Run(line, now)) break;
                    }
                    else if (Lines.IsCompleted)
                    {
                        break;
                    }
                }
                int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                var sleep = last + 1.0 / rate - clock.Elapsed.TotalSeconds;
                if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
            }
            Engine.Quit();
            return 0;
        }

        private static void ReadInput()
        {
            string line;
            while ((line = Console.ReadLine()) != null) Lines.Add(line);
            Lines.CompleteAdding();
        }
    }
}
