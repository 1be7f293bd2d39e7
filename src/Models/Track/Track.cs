/*
 * Base for timeline tracks: it holds a duration, a start offset inside the presentation and a name
 * used for serialization. Offset is mirrored into a ReactiveProperty so observers see each
 * accepted change. The public setter checks that the track stays within the presentation length.
 * FromJson writes the offset directly and skips that check. Both public constructors give the
 * track a new GUID.
 */
using System;
using System.Collections;
using TelneMex.Presentations;
using JetBrains.Annotations;
using UnityEngine;
using UniRx;

namespace TelneMex.Models.Track
{

    public abstract class Track : IUnique<String>, INamedMutable, ITrackMovable, IReactiveTrack
    {
        private const string _TRACK_DURATION_KEY = "Duration";
        private const string _TRACK_BEGIN_KEY = "Begin";
        private const string _TRACK_NAME_KEY = "Name";

        private float _offset = 0;

        public abstract string ObjectName {
            get;
            set;
        }

		private readonly ReactiveProperty<float> _reactiveOffset = new ReactiveProperty<float>();

        protected Track()
        {
        }

        public Track(float duration) : this()
        {
            // The duration is set through the private setter, so it cannot change after
            // construction apart from FromJson.
            UniqueIdentifier = Guid.NewGuid().ToString();
            Duration = duration;
        }

        public Track(IDictionary root) : this()
        {
            FromJson(root);
            // The id is assigned after FromJson, so a track loaded from a dictionary always gets a
            // new id.
            UniqueIdentifier = Guid.NewGuid().ToString();
        }

        public string UniqueIdentifier {
            get;
            protected set;
        }

        public float Duration {
            get;
            private set;
        }

		public float Offset
		{
			get { return _offset;}
			set
			{
                if (Mathf.Approximately(_offset, value))
                {
                    return;
                }
                
				var presentationLength = Presentation.Current.PresentationLength;

                var endTime = value + Duration;

                // Example: if the presentation is 10 long and Duration is 3, a value of 7 ends at
                // 10 and is accepted, while 7.5 ends at 10.5 and throws. Small float errors at
                // either bound are tolerated.
                if ((value < 0 && !Mathf.Approximately(value, 0)) || (endTime > presentationLength && !Mathf.Approximately(endTime, presentationLength)))
                {
                    throw new ArgumentOutOfRangeException("value", value, string.Format("Audio begin time {0} is out of range 0 - {1}", value, presentationLength - Duration));
                }

				_offset = value; 

				// The plain field is updated before the reactive value, so subscribers that read
				// Offset see the new value.
				_reactiveOffset.Value = value;
			}
		}

		public virtual Hashtable ToJson()
        {
            return new Hashtable
            {
                {_TRACK_DURATION_KEY, Duration},
                {_TRACK_BEGIN_KEY, Offset},
                {_TRACK_NAME_KEY, ObjectName}
            };
        }

        protected virtual void FromJson(IDictionary root)
        {
            if (root.Contains(_TRACK_DURATION_KEY))
            {
                Duration = float.Parse(root[_TRACK_DURATION_KEY].ToString());
            }

            if (root.Contains(_TRACK_BEGIN_KEY))
            {
                _offset = float.Parse(root[_TRACK_BEGIN_KEY].ToString());
                _reactiveOffset.Value = _offset;
            }

            if (root.Contains(_TRACK_NAME_KEY) && root[_TRACK_NAME_KEY] != null)
            {
                ObjectName = root[_TRACK_NAME_KEY].ToString();
            }
        }

		public ReactiveProperty<float> ReactiveOffset
		{
			get
			{
				return _reactiveOffset;
			}
		}
    }
}
