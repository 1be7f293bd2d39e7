/*
 * Player view contract: SetVideo takes a non-null brief and manager, Prepare returns an observable
 * of Unit for a given time, Play and Pause drive playback, and enable events arrive as an
 * observable.
 */
using System;
using UniRx;
using UnityEngine;
using JetBrains.Annotations;
using TelneMex.Models.Video;
using TelneMex.Views.Video;


namespace TelneMex.Video
{
    public interface IVideoTrackPlayerView
    {
        bool  ViewEnabled {get; set;}

        void Play ();
        void Pause ();


        void SetVideo (
            [NotNull]   IVideoBrief     videoBrief,
            [NotNull]   IVideoManager   manager
        );

        IObservable<Unit> Prepare ( float time );

        void LoudnessWasChanged ( float value );

        IObservable<VideoTrackPlayerView> OnEnableEvent {get;}
    }
}
