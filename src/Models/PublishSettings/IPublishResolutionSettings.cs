/*
 * Read-only output resolution given as integer width and height.
 */
namespace TelneMex.Models.PublishSettings
{
    public interface IPublishResolutionSettings
    {
        int Width       { get; }
        int Height      { get; }
    }
}
