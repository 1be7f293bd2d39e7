/*
 * Receives an audio manager's notices that a file description was added or removed.
 */
using TelneMex.Models.Audio;

namespace TelneMex.Audio
{
    public interface IAudioManagerListener
    {
        void DidAdd(IAudioManager manager, AudioFileDescription description);

        void DidRemove(IAudioManager manager, AudioFileDescription description);
    }
}
