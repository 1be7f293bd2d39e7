/*
 * Imports from a URI and returns a string, with an optional final action; also removes a video by
 * guid and maps names to video and audio paths.
 */
using System;
using UniRx;
using UnityEngine;
using TelneMex.Models.Video;
using JetBrains.Annotations;


namespace TelneMex.Views.Video
{
    public interface IVideoManager
    {
        string ImportVideo ([NotNull]   Uri     uri, Action finalAction = null);

        void RemoveVideo   ( string guid );

        string GetVideoPath( string videoName );
        string GetAudioPath( string audioName );
    }
}
