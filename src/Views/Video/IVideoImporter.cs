/*
 * Imports a video from a non-null URI through a container manager, and reports a brief on success
 * or an exception on failure.
 */
using System;
using UniRx;
using JetBrains.Annotations;
using TelneMex.Models.Video;


namespace TelneMex.Views.Video
{
    public interface IVideoImporter
    {
        void ImportVideo (
            [NotNull]   Uri                         uri,
            [NotNull]   IContainerVideoManager      manager,
                        Action<IVideoBrief>         successAction,
                        Action<System.Exception>    failedAction
        );
    }
}
