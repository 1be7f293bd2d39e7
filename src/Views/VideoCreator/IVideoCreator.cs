/*
 * Creates a video from publish settings with three non-null callbacks: success and failure receive
 * a string, and cancel receives nothing.
 */
using UnityEngine.Events;
using JetBrains.Annotations;
using TelneMex.Models.PublishSettings;


namespace TelneMex.Views.VideoCreator
{
    public interface IVideoCreator
    {
        [UsedImplicitly]
        void CreateVideo(
            [NotNull] IPublishSettingsModel publishSettings,
            [NotNull] UnityAction<string> onSuccessAction,
            [NotNull] UnityAction<string> onFailAction,
            [NotNull] UnityAction onCancelAction
        );
    }
}
