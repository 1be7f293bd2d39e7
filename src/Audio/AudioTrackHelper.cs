/*
 * Turns an imported audio file into a track on the current presentation. It reports an import
 * error as an alert instead, reads the file's duration, and adds the track through the undo
 * controller so that the addition can be undone.
 */
using System;
using TelneMex.Models.Audio;
using TelneMex.Models.AudioTrack;
using TelneMex.Presentations;
using TelneMex.UI.Alerts;

namespace TelneMex.Audio
{
    public static class AudioTrackHelper
    {
        /// <summary>
        /// Adds a track for an imported audio file as one undo step; a track that ends past the
        /// presentation lengthens it in the same step.
        /// </summary>
        public static void DidImportAudio(AudioFileDescription description, Exception error)
        {
            if (error != null)
            {
                Alert.ShowErrorMessage(error.Message);
                return;
            }
            var presentation = Presentation.Current;
            var info = new AudioInformation();
            AudioInfo.Instance.GetAudioInfo(presentation.AudioManager.GetPath(description), info);
            var track = new AudioTrack(description.UniqueIdentifier, info.Duration);
            // The length is captured before the action runs, so undo restores the old length even
            // when the action lengthened the presentation.
            var length = presentation.PresentationLength;
            UndoController.Singleton.ExecuteAction(() =>
            {
                presentation.AudioTracks.Add(track);
                // For example, a track at offset 8 with duration 5 in a 10 second presentation
                // sets the length to 13. A track ending at or before 10 leaves the length
                // unchanged.
                if (track.Offset + track.Duration > presentation.PresentationLength)
                {
                    presentation.PresentationLength = track.Offset + track.Duration;
                }
            }, () =>
            {
                presentation.AudioTracks.Remove(track);
                presentation.PresentationLength = length;
            });
        }
    }
}
