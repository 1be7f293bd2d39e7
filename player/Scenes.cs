// The scenes of the build, in build order. Unity scene files are not written: each scene is its root
// objects and the links between them; what a scene leaves empty the engine stand-in fills.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TelneMex.Player
{
    public static class Scenes
    {
        public const string First = "Start";

        public static void Register()
        {
            SceneManager.AddScene(First, () => new GameObject("DefaultFontLoader").AddComponent<DefaultFontLoader>());
            SceneManager.AddScene("Preload", PreloadScene.Build);
            SceneManager.AddScene(Constants.DASHBOARD_SCENE, DashboardScene.Build);
            SceneManager.AddScene(Constants.WORKINGREGION_SCENE, WorkingRegionScene.Build);
            SceneManager.AddScene("TestAnimation", TestAnimationScene.Build);
            SceneManager.AddScene("VideoDebug", VideoDebugScene.Build);
        }
    }
}
