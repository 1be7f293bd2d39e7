/*
 * Holds app-wide settings as static state. A static constructor runs once, on first use of any
 * member, and builds the storage containers and folder paths from Unity's Application paths. The
 * remaining public fields are mutable flags and values that any code may change. SnappingConfig is
 * a plain pair of flags, read and written through Configuration.Snapping.
 */
using TelneMex.Core.Data;
using TelneMex.Core.Data.Containers;
using TelneMex.TemplateClub;
using JetBrains.Annotations;
using System.IO;
using UniRx;
using UnityEngine;

namespace TelneMex
{


    public static class Configuration
    {
        [NotNull]
        public static SnappingConfig Snapping { get; private set; }
       
        static Configuration()
        {            
            // Main storage gets a remote endpoint, a writable cache under persistent data and a
            // read-only defaults folder under streaming assets.
            MainStorage = new TemplateClubContainer(
            new System.Uri("https://club.templates.example/api"),
                new FileSystemContainer(Path.Combine(Application.persistentDataPath, "LocalCache")),
                new ImmutableFileSystemContainer(Path.Combine(Application.streamingAssetsPath, "DefaultData")));            
            PixabayStorage = new FileSystemContainer(Path.Combine(Application.temporaryCachePath, "PixabayCache"));
            PresentationPath = Path.Combine(Application.persistentDataPath, "Presentations");
            AudioLibraryPath = Path.Combine(Application.persistentDataPath, "AudioLibrary");
            // Grid snapping is set off here; audio snapping keeps the bool default of false.
            Snapping = new SnappingConfig
            {
                IsGridSnappingEnabled = false
            };
        }

        [NotNull]
        public static IContainer MainStorage { get; private set; }

        [NotNull]
        public static IContainer PixabayStorage { get; private set; }

        [NotNull]
        public static string PresentationPath { get; private set; }

        [NotNull]
        public static string AudioLibraryPath { get; private set; }

        public static bool IsVimeoAvailable;
        public static bool IsWistiaAvailable;

        /// <summary>
        /// Starts at 1; UniRx pushes each new Value to its subscribers.
        /// </summary>
        public static ReactiveProperty<float> FontScale = new ReactiveProperty<float>(1);
        
        public static int VersionNumber = 1;
    }

    public class SnappingConfig
    {
        public bool IsAudioSnappingEnabled;
        public bool IsGridSnappingEnabled;
    }
}
