/*
 * Gives the file path of an audio file description.
 */
using TelneMex.Models.Audio;

namespace TelneMex.Audio
{
    public interface IAudioManager
    {
        string GetPath(AudioFileDescription description);
    }
}
