/*
 * A list of key/item pairs rather than a dictionary, so order and duplicate keys are kept.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelneMex.Models.VideoTrack
{
	public class VideoTrackList
	{
		public readonly List<KeyValuePair<string, VideoTrackListItem>> TrackList = new List<KeyValuePair<string, VideoTrackListItem>>(); 
	}
};
