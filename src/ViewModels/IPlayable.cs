/*
 * Playback controls a component offers: start, pause and stop.
 */
namespace TelneMex.ViewModels
{
    public interface IPlayable
    {
        void Play();

        void Pause();

        void Stop();
    }
}
