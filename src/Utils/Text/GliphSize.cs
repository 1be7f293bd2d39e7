/*
 * Mutable pair of integer width and height; as a struct, it is copied on assignment.
 */
namespace TelneMex.Utils.Text
{
    public struct GliphSize
    {
        public int Width;
        public int Height;
    }
}
