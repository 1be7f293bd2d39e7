// Stand-in for the Standalone File Browser plugin (SFB): the file and folder dialogs ask for the path on the
// player's input. Ask is called with a prompt such as "Open file: <title>" and returns the typed answer; by
// default it takes the next queued answer from Answers ("" when none). An empty answer cancels, as the
// plugin does: an empty array from the open panels, "" from the save panel.
using System;
using System.Collections.Concurrent;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public static class StandaloneFileBrowser
    {
        public static readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();

        public static Func<string, string> Ask = prompt => Answers.TryDequeue(out var answer) ? answer : "";

        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect) =>
            Paths(Answer("Open file: " + title));

        public static string[] OpenFolderPanel(string title, string directory, bool multiselect) =>
            Paths(Answer("Open folder: " + title));

        public static string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions) =>
            Answer("Save file: " + title);

        private static string Answer(string prompt) => Ask(prompt)?.Trim() ?? "";

        private static string[] Paths(string answer) => answer.Length == 0 ? new string[0] : new[] { answer };
    }
}
