/*
 * A timeline track cell pooled under the "VideoTrack" reuse identifier.
 */
namespace TelneMex.Views.VideoTrack
{
	public class VideoTrackTimelineViewCell : TelneMex.Views.Track.TrackBarCell
	{
		public override string ReuseIdentifier => _REUSE_IDENTIFIER;

		private const string _REUSE_IDENTIFIER = "VideoTrack";
	}
}
