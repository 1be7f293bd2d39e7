/*
 * Read-only summary of a video that takes its duration from IContinuous: the name and video id are
 * annotated non-null, the mask and audio track ids may be null, and width and height are integers.
 */
using JetBrains.Annotations;


namespace TelneMex.Models.Video
{
    public interface IVideoBrief : IContinuous
    {
        [NotNull]       string      Name            { get; }

        [NotNull]       string      VideoId         { get; }

        [CanBeNull]     string      MaskId          { get; }

        [CanBeNull]     string      AudioTrackId    { get; }

                        int         Width           { get; }
                        int         Height          { get; }     
    }
}
