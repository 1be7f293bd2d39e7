using System.Collections.Generic;
using Svelto.Tasks;
using TelneMex.Audio;
using TelneMex.Models.AudioTrack;
using TelneMex.Views.Track;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.TimelineBar
{
    public class AudioBarViewCell : TrackBarCell
    {
        [SerializeField]
        private RawImage _audioGraph;

        private IDictionary<string, AudioGraphGenerator> _cache;

        private IRunner _scheduler;

        public override string ReuseIdentifier => "AudioTrack";

        public void Init(IDictionary<string, AudioGraphGenerator> cache, IRunner scheduler)
        {
            _cache = cache;
            _scheduler = scheduler;
        }

        public override void SetScale(float scale)
        {
            base.SetScale(scale);

            var track = ReactiveTrack.Value as AudioTrack;
            if (track == null || CurrentScale <= 0.0f)
            {
                return;
            }

            var width = track.Duration * scale;
            AudioGraphGenerator generator;
            if (!_cache.TryGetValue(track.AudioIdentifier, out generator) || !generator.IsValid(width))
            {
                generator = new AudioGraphGenerator(width, track.AudioIdentifier, _scheduler);
                _cache[track.AudioIdentifier] = generator;
            }

            _audioGraph.texture = generator.AudioTexture;
        }
    }
}
