/*
 * Makes only width and height writable; the name, ratio and flag stay read-only.
 */
namespace TelneMex.Models.PublishSettings
{
    public interface IResolutionPresetMutable : IResolutionPreset
    {
        new int Width { get; set; }
        new int Height { get; set; }
    }
}
