/*
 * Makes both the offset and the duration writable by hiding the read-only properties.
 */
namespace TelneMex.Models.Track
{
    public interface ITrackMutable : ITrack
    {
        new float                       Duration        { get; set; }
        new float                       Offset          { get; set; }
    }
}
