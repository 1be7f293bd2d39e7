/*
 * Maps video and audio names to files in one fixed folder.
 */
using System.IO;
using TelneMex.Views.Video;

namespace TelneMex.DebugDetail
{
    /// <summary>
    /// Video files in a folder chosen by the debug import controller.
    /// </summary>
    public class ContainerVideoTestManager : IContainerVideoManager
    {
        public ContainerVideoTestManager(string folder)
        {
            ContainerPath = folder;
            // CreateDirectory creates any missing parent folders and does nothing if the folder
            // already exists.
            Directory.CreateDirectory(folder);
        }

        public string ContainerPath { get; }

        public string GetVideoPath(string videoName)
        {
            // For example, "intro" becomes the folder path plus "intro.mp4", and GetAudioPath
            // gives "intro.ogg" in the same folder.
            return Path.Combine(ContainerPath, videoName + ".mp4");
        }

        public string GetAudioPath(string audioName)
        {
            return Path.Combine(ContainerPath, audioName + ".ogg");
        }
    }
}
