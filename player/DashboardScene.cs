// The Dashboard scene.
namespace TelneMex.Player
{
    public static class DashboardScene
    {
        public static void Build()
        {
        }
    }
}
