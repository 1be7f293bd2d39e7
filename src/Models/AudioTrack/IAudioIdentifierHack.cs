/*
 * Adds a setter to the audio identifier by hiding the read-only property.
 */
namespace TelneMex.Models.AudioTrack
{
    public interface IAudioIdentifierHack: IAudioIdentifier
    {
        new string AudioIdentifier         { get; set; }
    }
}
