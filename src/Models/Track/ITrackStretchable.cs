/*
 * Makes only the duration writable and leaves the offset read-only.
 */
namespace TelneMex.Models.Track
{
    public interface ITrackStretchable : ITrack
    {
        new float                       Duration        { get; set; }
    }
}
