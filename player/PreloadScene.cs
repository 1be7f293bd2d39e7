// The Preload scene.
namespace TelneMex.Player
{
    public static class PreloadScene
    {
        public static void Build()
        {
        }
    }
}
