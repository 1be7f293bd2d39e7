/*
 * Writable form of the publish settings: every property of IPublishSettingsModel is redeclared
 * with new and given a setter, so code that holds this interface can edit the settings while
 * readers keep the read-only view.
 */
using JetBrains.Annotations;
using TelneMex.ExportVideo;


namespace TelneMex.Models.PublishSettings
{
    public interface IPublishSettingsModelMutable : IPublishSettingsModel
    {
        new string              DestPath                { get; set; }

        new string              FileName                { get; set; }

        new int                 VideoQuality            { get; set; }

        new string              MetaTitle               { get; set; }
        new string              MetaDescription         { get; set; }
        new string              MetaKeywords            { get; set; }
        
        new bool                IsMetaEnabled           { get; set; }
        new IVideoExporter      Exporter                { get; set; }
        
        new float               Fps                     { get; set; }
    }
}
