/*
 * Gives a container path and maps video and audio names to file paths.
 */
using JetBrains.Annotations;


namespace TelneMex.Views.Video
{
    public interface IContainerVideoManager
    {
                    string      ContainerPath       { get; }

                    string      GetVideoPath        ( string  videoName );
                    string      GetAudioPath        ( string  audioName );
    }
}
