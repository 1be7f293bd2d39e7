using System;

using TelneMex.ExportVideo;
using TelneMex.Views.PublishSettings;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.Models.PublishSettings
{
    /// <summary>
    ///     Presentation video export settings.
    /// </summary>
    /// <remarks> Keep this class is sync with <see cref="UI.Windows.Publish.PublishView"/> content. </remarks>
    public class PublishSettingsData
        : IPublishSettingsModelMutable, IPublishResolutionSettingsMutable, ICloneable
    {
        /// <summary>
        ///     Current width in selected resolution prset.
        /// </summary>
        private int _width = 1280;
        /// <summary>
        ///     Current height in selected resolution preset.
        /// </summary>
        private int _height = 720;

        /// <summary>
        ///     Initializes the params variable that contains defualt presentation export settings.
        /// </summary>
        public PublishSettingsData()
        {
            DestPath = PlayerPrefs.GetString("LastPublishPath", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            FileName = "EditorProject";
            VideoQuality = PublishSettingsConstants.QUALITY_DEFAULT_VALUE;
            IsMetaEnabled = true;
            MetaTitle = "EditorProject";
            MetaDescription = string.Empty;
            MetaKeywords = string.Empty;
            Fps = Constants.VIDEO_FPS;
            Exporter = new ExporterToMP4();
        }

        #region IPublishSettingsModelMutable members

        /// <summary>
        ///     Creates a shallow copy of the settings.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        ///     Exported presentation destination path.
        /// </summary>
        public string DestPath { get; set; }

        /// <summary>
        ///     Exported file name.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        ///     Exported video quality (x264) factor.
        ///     Constant quality value.
        /// </summary>
        public int VideoQuality { get; set; }

        /// <summary>
        ///     Whether to include meta-tags to exported files.
        /// </summary>
        public bool IsMetaEnabled { get; set; }

        /// <summary>
        ///     Meta title. If <see cref="IsMetaEnabled"/> is true.
        /// </summary>
        public string MetaTitle { get; set; }

        /// <summary>
        ///     Meta description.  If <see cref="IsMetaEnabled"/> is true.
        /// </summary>
        public string MetaDescription { get; set; }

        /// <summary>
        ///     Meta keywords. Semicolon separated. If <see cref="IsMetaEnabled"/> is true.
        /// </summary>
        public string MetaKeywords { get; set; }

        /// <summary>
        ///     Presentation exporter.
        /// </summary>
        public IVideoExporter Exporter { get; set; }

        /// <summary>
        ///     Exported fps.
        /// </summary>
        public float Fps { get; set; }

        /// <inheritdoc />
        public int Width
        {
            get => _width;
            set => _width = value;
        }

        /// <inheritdoc />
        public int Height
        {
            get => _height;
            set => _height = value;
        }

        #endregion // IPublishSettingsModelMutable members
    }
}
