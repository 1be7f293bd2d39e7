using JetBrains.Annotations;
using System;
using System.Collections.Generic;

namespace TelneMex.Models.PublishSettings
{
    /// <summary>
    ///     Immutable (well, sort of) storage that contains all resolutions for presentation.
    /// </summary>
    public class PublishResolutionStorage
    {
        private PublishResolutionStorage()
        {
            FullCollection = new Dictionary<Guid, IResolutionPreset>
            {
                { Guid.NewGuid(), new ResolutionPresetEditable("Custom", 1280, 720, default(float)) },
                { Guid.NewGuid(), new ResolutionPreset("720p HD", 1280, 720, 1.7777778f) },
                { Guid.NewGuid(), new ResolutionPreset("1080p HD", 1920, 1080, 1.7777778f) },
                { Guid.NewGuid(), new ResolutionPreset("4k Ultra HD", 3840, 2160, 1.7777778f) },
                { Guid.NewGuid(), new ResolutionPresetEditable("Square", 720, 720, 1f) }
            };

            TrimmedCollection = new Dictionary<Guid, IResolutionPreset>
            {
                { Guid.NewGuid(), new ResolutionPresetEditable("Custom", 1280, 720, default(float)) },
                { Guid.NewGuid(), new ResolutionPreset("720p HD", 1280, 720, 1.7777778f) },
                { Guid.NewGuid(), new ResolutionPreset("1080p HD", 1920, 1080, 1.7777778f) },
                { Guid.NewGuid(), new ResolutionPresetEditable("Square", 720, 720, 1f) }
            };
        }

		/// <summary>
		/// Returns an instance of publish resolution setting storage.
		/// </summary>
		[NotNull]
        public static PublishResolutionStorage Singleton => _singletonInstance;

        /// <summary>
        /// Class singleton instance.
        /// </summary>
        private static readonly PublishResolutionStorage _singletonInstance = new PublishResolutionStorage();

        /// <summary>
        /// Contains all available resolutions.
        /// </summary>
        private IDictionary<Guid, IResolutionPreset> FullCollection { get; set; }

        /// <summary>
        /// Contains all available resolutions except standard resolutions
        /// that are not suitable for middle-width screen.
        /// </summary>
        private IDictionary<Guid, IResolutionPreset> TrimmedCollection { get; set; }

        /// <summary>
        /// Returns preset collection.
        /// </summary>
        /// <param name="isFull">Whether to return all presets or only show-suitable ones.</param>
        /// <returns>Dictionary containing resolution presets.</returns>
        public IDictionary<Guid, IResolutionPreset> GetCollection(bool isFull)
        {
            return isFull ? FullCollection : TrimmedCollection;
        }
    }
}
