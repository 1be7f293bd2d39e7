using System;
using System.Collections;
using TelneMex.Audio;
using TelneMex.Models.Track;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using TelneMex.Presentations;

namespace TelneMex.Models.AudioTrack
{
    [Serializable]
    public class AudioTrack : Track.Track, IAudioIdentifier, ILoudnessMutable, IReactiveLoudness
    {
        /// <summary> Json key. Identifies the audio identifier property. </summary>
        private const string _AUDIO_TRACK_AUDIO_KEY = "Uid";

        /// <summary> Json key. Identifies the volume value property. </summary>
        private const string _AUDIO_TRACK_VOLUME_KEY = "Volume";

        /// <summary> Defines the object name, i.e. name returned by the ObjectName property. </summary>
        private string _objectName;

        /// <summary> Track Loudness property actual implementation. </summary>
        readonly private ReactiveProperty<float> _reactiveLoudness = new ReactiveProperty<float>(1f);

        /// <inheritdoc />
        public AudioTrack(float duration) : base(duration) { }

        /// <inheritdoc />
        public AudioTrack(IDictionary root) : base(root) { }

        public AudioTrack([NotNull]string audioIdentifier, float duration)
            : base(duration)
        {
            AudioIdentifier = audioIdentifier;

            var manager = Presentation.Current.AudioManager;
            var description = manager.GetAudioDescription(audioIdentifier);
            _objectName = description.Name;
        }

        /// <inheritdoc />
        public string AudioIdentifier { get; private set; }

        /// <inheritdoc />
        public float Loudness
        {
            get => ReactiveLoudness.Value;
            set => ReactiveLoudness.Value = value;
        }

        /// <inheritdoc />
        public override string ObjectName
        {
            get { return _objectName; }
            set { _objectName = value; }
        }

        /// <inheritdoc />
        public override Hashtable ToJson()
        {
            var result = base.ToJson();
            result.Add(_AUDIO_TRACK_AUDIO_KEY, AudioIdentifier);
            result.Add(_AUDIO_TRACK_VOLUME_KEY, Loudness);
            return result;
        }

        /// <summary> Loads track content from json IDictionary. </summary>
        /// <param name="root"> IDictionary with track data. </param>
        protected override void FromJson(IDictionary root)
        {
            base.FromJson(root);

            if (root.Contains(_AUDIO_TRACK_AUDIO_KEY))
                AudioIdentifier = root[_AUDIO_TRACK_AUDIO_KEY].ToString();

            if (root.Contains(_AUDIO_TRACK_VOLUME_KEY))
                Loudness = float.Parse(root[_AUDIO_TRACK_VOLUME_KEY].ToString());
        }

        #region ILoudnessMutable members

        /// <inheritdoc />
        public ReactiveProperty<float> ReactiveLoudness => _reactiveLoudness;

        #endregion // ILoudnessMutable members
    }
}
