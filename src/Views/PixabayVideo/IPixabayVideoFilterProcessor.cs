/*
 * Applies a non-null video search filter as its data.
 */
using TelneMex.Models.PixabayVideo;
using JetBrains.Annotations;


namespace TelneMex.Views.PixabayVideo
{
    public interface IPixabayVideoFilterProcessor
    {
        void    SetData ([NotNull]      PixabaySearchVideoFilter   filter);
    }
}
