/*
 * Search result processor that exposes only a Clear operation.
 */
namespace TelneMex.Views.PixabayVideo
{
    public interface IPixabaySearchVideoResultProcessor
    {
        void Clear();
    }
}
