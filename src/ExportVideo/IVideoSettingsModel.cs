/*
 * Read-only inputs for an export: where the frames are, their file format, the audio track path,
 * the destination folder and output name, plus the float length, the target frame rate and an
 * integer quality.
 */
namespace TelneMex.ExportVideo
{
    public interface IVideoSettingsModel
    {
        string                              PathToFrames        { get; }
        string                              FrameFileFormat     { get; }
        string                              PathToAudioTrack    { get; }

        string                              DestinationFolder   { get; }
        string                              OutputFileName      { get; }

        float                               PresentationLength  { get; }
        float                               TargetFps           { get; }

        int                                 VideoQuality        { get; }
    }
}
