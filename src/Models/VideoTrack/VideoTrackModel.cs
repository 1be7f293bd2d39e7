/*
 * A video track on the timeline that adds a video id, a loudness level and a behind flag to Track.
 * Loudness and the behind flag live in ReactiveProperty instances, whose defaults are 1 and false.
 * The plain properties read and write those values, so observers are told of each change. The
 * track name is taken from the VideoBrief registered in the presentation container under the video
 * id.
 */
using TelneMex.Core.Data;
using TelneMex.Models.AudioTrack;
using TelneMex.Models.Track;
using JetBrains.Annotations;
using UnityEngine;
using TelneMex.Models.Video;
using TelneMex.Presentations;
using UniRx;

namespace TelneMex.Models.VideoTrack
{
    public class VideoTrackModel : Track.Track, IVideoIdentifier, ILoudnessMutable, IReactiveLoudness, IBehindMutable, IBehindReactive
    {
    	private string _objectName;

        private readonly ReactiveProperty<bool> _reactiveBehindFlag = new ReactiveProperty<bool>(false);
        
		private readonly ReactiveProperty<float> _reactiveLoudness = new ReactiveProperty<float>(1);
       
        protected VideoTrackModel()
        {
        }
        
        public VideoTrackModel([NotNull] string videoIdentifier, float duration)
            : base(duration)
        {
            VideoIdentifier = videoIdentifier;
            
            var container = Presentation.Current.Container;
            // The lookup assumes a VideoBrief is registered under this id; the name is read from
            // it without a null check.
            var videoBrief = container.Get<VideoBrief>(videoIdentifier);
            
			_objectName = videoBrief.Name;
        }

        /// <summary>
        /// The chained constructor has already set a new GUID through base(duration), and this
        /// replaces it with the given track id.
        /// </summary>
        public VideoTrackModel([NotNull] string trackId, [NotNull] string videoIdentifier, float duration)
            : this(videoIdentifier, duration)
        {
            UniqueIdentifier = trackId;
        }

    	public override string ObjectName {
    		get {
    			return _objectName;
    		}
    		set {
				_objectName = value;
    		}
    	}
        
        public bool IsBehind {
            get { return ReactiveBehindFlag.Value; }
            set { ReactiveBehindFlag.Value = value; }
        }

        public ReactiveProperty<bool> ReactiveBehindFlag {
            get { return _reactiveBehindFlag; }
        }

        public float Loudness {
            get
            {
                return ReactiveLoudness.Value;
            }
            set
            {
                ReactiveLoudness.Value = value;
            }
        }
        
        public ReactiveProperty<float> ReactiveLoudness {
            get { return _reactiveLoudness; }
        }

        public string VideoIdentifier { get; private set; }
    }
}
