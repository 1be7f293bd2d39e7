/*
 * Adds setters for width and height by hiding the read-only properties.
 */
namespace TelneMex.Models.PublishSettings
{
    public interface IPublishResolutionSettingsMutable : IPublishResolutionSettings
    {
        new int Width       { get; set; }
        new int Height      { get; set; }
    }
}
