// The TestAnimation scene.
namespace TelneMex.Player
{
    public static class TestAnimationScene
    {
        public static void Build()
        {
        }
    }
}
