// The Preload scene: the Loader, kept for the whole run, and the debug menu of scenes.
using UnityEngine;
using UnityEngine.UI;
using static TelneMex.Player.SceneKit;

namespace TelneMex.Player
{
    public static class PreloadScene
    {
        public static void Build()
        {
            Add<Loader>("Loader");
            var menu = Add<LoadScenes>("LoadScenes");
            var template = Add<Button>("sceneButtonTemplate", menu.transform);
            Add<Text>("Text", template.transform);
            var panel = Node("panel", menu.transform);
            menu.Set("sceneButtonTemplate", template).Set("panel", panel).Set("parentForScenes", Node("parentForScenes", panel.transform).transform);
        }
    }
}
