// SKELETON
using System.Collections.Generic;
using Svelto.Tasks;
using TelneMex.Audio;
using TelneMex.Views.Track;
using UnityEngine;

namespace TelneMex.UI.TimelineBar
{
    public class AudioBarViewCell : TrackBarCell
    {
        public override string ReuseIdentifier => "AudioTrack";

        public void Init(IDictionary<string, AudioGraphGenerator> cache, IRunner scheduler) => throw new System.NotImplementedException();
    }
}
