/*
 * A plain snapshot of a video track's loudness, offset, duration, video id and behind flag.
 */
using TelneMex.Models.AudioTrack;
using TelneMex.Models.Track;
using TelneMex.Models.Video;

namespace TelneMex.Models.VideoTrack
{
    public class VideoTrackListItem : ILoudnessMutable, ITrackMovable, IVideoIdentifier, IBehindMutable
    {
        public VideoTrackListItem()
        {
        }

        /// <summary>
        /// The values are copied once and later changes to the model do not reach this item. The
        /// parameterless constructor leaves Duration at 0 and VideoIdentifier null, because both
        /// setters are private.
        /// </summary>
        public VideoTrackListItem(VideoTrackModel track)
        {
            Loudness = track.Loudness;

            Offset = track.Offset;
            Duration = track.Duration;
    
            VideoIdentifier = track.VideoIdentifier;

            IsBehind = track.IsBehind;
        }

        public bool IsBehind
        {
            get; set;
        }

        public float Loudness
        {
            get; set;
        }

        public float Offset
        {
            get;
            set;
        }

        public float Duration
        {
            get;
            private set;
        }

        public string VideoIdentifier
        {
            get;
            private set;
        }
    }
}
