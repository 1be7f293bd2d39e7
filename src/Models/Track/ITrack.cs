/*
 * Read-only track placement made of a float offset and a float duration.
 */
namespace TelneMex.Models.Track
{
    public interface ITrack
    {
        float Offset            { get; }
        float Duration          { get; }
    }
}
