// The VideoDebug scene.
namespace TelneMex.Player
{
    public static class VideoDebugScene
    {
        public static void Build()
        {
        }
    }
}
