/*
 * Read-only contract exposing a single float loudness value.
 */
namespace TelneMex.Models.AudioTrack
{
    public interface ILoudness
    {
        float Loudness      { get; }
    }
}
