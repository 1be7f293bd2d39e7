// Stand-in for the Unity engine's scene management, headless. Unity scene files are not written: the
// start registers each scene, in build order, as a name and a builder of its root objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly List<(string name, Action build)> Scenes = new List<(string, Action)>();
        private static string _pending;

        /// <summary>Adds a scene to the build list (the start does this for every scene).</summary>
        public static void AddScene(string name, Action build)
        {
            Scenes.RemoveAll(s => s.name == name);
            Scenes.Add((name, build));
        }

        public static int sceneCountInBuildSettings => Scenes.Count;

        internal static string NameAt(int index) => Scenes[index].name;

        /// <summary>Loads at the end of the frame, as Unity's LoadScene does.</summary>
        public static void LoadScene(string sceneName) => _pending = sceneName;

        public static void LoadScene(int sceneBuildIndex) => _pending = Scenes[sceneBuildIndex].name;

        internal static void LoadPending()
        {
            if (_pending == null) return;
            var name = _pending;
            _pending = null;
            var scene = Scenes.FirstOrDefault(s => s.name == name);
            if (scene.build == null)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            Engine.DestroyScene(false);
            Engine.BeginLoading();
            try
            {
                scene.build();
            }
            finally
            {
                Engine.EndLoading();
            }
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) => $"Assets/Scenes/{SceneManager.NameAt(buildIndex)}.unity";
    }
}
