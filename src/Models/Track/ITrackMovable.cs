/*
 * Makes only the offset writable, so the duration stays fixed.
 */
namespace TelneMex.Models.Track
{
    public interface ITrackMovable : ITrack
    {
        new float                       Offset          { get; set; }
    }
}
