/*
 * Named resolution preset with width, height, an aspect ratio and a flag for keeping that ratio.
 */
namespace TelneMex.Models.PublishSettings
{
    public interface IResolutionPreset
    {
        string Name             { get; }
        int Width               { get; }
        int Height              { get; }
        float AspectRatio       { get; }

        bool SaveAspectRatio    { get; }
    }
}
