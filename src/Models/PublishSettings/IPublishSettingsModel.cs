/*
 * Read-only publish settings: destination path and file name, an integer video quality, metadata
 * title, description and keywords with a flag saying whether metadata is enabled, the exporter to
 * use, and the frame rate.
 */
using JetBrains.Annotations;
using TelneMex.ExportVideo;


namespace TelneMex.Models.PublishSettings
{
    public interface IPublishSettingsModel
    {
                        string              DestPath                { get; }

                        string              FileName                { get; }

                        int                 VideoQuality            { get; }

                        string              MetaTitle               { get; }
                        string              MetaDescription         { get; }
                        string              MetaKeywords            { get; }
        
                        bool                IsMetaEnabled           { get; }
                        IVideoExporter      Exporter                { get; }
        
                        /// <summary>
                        /// The frame rate is a float, so fractional rates can be expressed.
                        /// </summary>
                        float               Fps                     { get; }
    }
}
