/*
 * Read-only contract exposing a string identifier for an audio item.
 */
namespace TelneMex.Models.AudioTrack
{
    public interface IAudioIdentifier
    {
        string AudioIdentifier { get; }
    }
}
