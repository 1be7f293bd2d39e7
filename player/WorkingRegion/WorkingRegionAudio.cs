// The WorkingRegion scene's part for audio: managers, track list, microphone recording.
using TelneMex.Audio;
using TelneMex.Audio.Record;
using TelneMex.UI.Common.LoopScrollView;
using UnityEngine;
using UnityEngine.UI;
using static TelneMex.Player.SceneKit;

namespace TelneMex.Player
{
    /// <summary>The row-0 object of a track list (its header): a list cell with a reuse id of its own.</summary>
    public class TrackListStaticRow : MonoBehaviour, ILoopScrollViewCell
    {
        /// <summary>
        /// The row's view is its own transform.
        /// </summary>
        public Transform View => transform;

        /// <summary>
        /// Its reuse id differs from the audio rows' id.
        /// </summary>
        public string ReuseIdentifier => "StaticRow";

        /// <summary>
        /// Holds whatever controller is assigned; the row adds no logic of its own.
        /// </summary>
        public LoopScrollViewController Controller { get; set; }
    }

    /// <summary>
    /// Builds the Audio branch under the given root.
    /// </summary>
    public static class WorkingRegionAudio
    {
        public static void Build(Transform root)
        {
            var audio = Node("Audio", root).transform;
            // Templates live here, as prefabs would: the holder is inactive, the templates themselves are not.
            var prefabs = Node("Prefabs", audio, false).transform;

            var manager = Node("AudioManager", audio);
            manager.AddComponent<AudioManager>();
            manager.AddComponent<AudioInfo>();
            var player = Node("AudioController", audio);
            player.AddComponent<AudioSource>();
            player.AddComponent<AudioController>();
            // audio.Find looks up the indicator just added by its name. The Indicator child under
            // it starts inactive.
            Add<AudioActivityIndicator>("AudioActivityIndicator", audio).Set("_indicator", Node("Indicator", audio.Find("AudioActivityIndicator"), false));

            var microphone = Node("MicrophoneInput", audio);
            var microphoneSource = microphone.AddComponent<AudioSource>();
            var input = microphone.AddComponent<MicrophoneInput>();
            var visualizer = microphone.AddComponent<AudioVisualizer>();
            // The MicrophoneInput and the visualizer point at each other. Both sit on the same
            // object as the AudioSource.
            input.Set("_audioSource", microphoneSource).Set("_visualizer", visualizer);
            visualizer.Set("_input", input);

            // The window starts inactive; its button activates it (OnEnable starts the microphone) and shows it.
            // Hiding hides only its panel, so the window's coroutine (the 3-2-1) runs on.
            var microphonePanel = Add<MicrophonePanel>("MicrophonePanel", audio, false);
            var open = Add<Button>("RecordAudio", audio).onClick;
            // The window's handlers are wired from RecordAudio. Commands can therefore call them
            // on the inactive window while that button is active and interactable.
            open.Wire(microphonePanel.gameObject, nameof(GameObject.SetActive), true);
            open.Wire(microphonePanel, nameof(MicrophonePanel.ShowWindow));
            var panel = Node("Panel", microphonePanel.transform).transform;
            var dropdown = Add<Dropdown>("Microphones", panel);
            dropdown.onValueChanged.Wire(microphonePanel, nameof(MicrophonePanel.OnMicrophoneChanged));
            Add<Button>("Record", panel).onClick.Wire(microphonePanel, nameof(MicrophonePanel.OpenRecordAudioPanel));
            // _panel is the Panel child that hiding affects, not the window object.
            microphonePanel.Set("_microphonesDropdown", dropdown).Set("_panel", panel.gameObject);

            var animation = Add<StartRecordAnimation>("StartRecordAnimation", audio);
            // The countdown panel starts inactive; its Count text lives inside it.
            var animationPanel = Node("AnimationPanel", animation.transform, false);
            animation.Set("animationPanel", animationPanel).Set("textField", Add<Text>("Count", animationPanel.transform));

            var recordPanel = Add<RecordAudioPanel>("RecordAudioPanel", audio);
            // `panel` is reused. Each recording and playback panel keeps its own object active
            // while its Panel child starts inactive.
            panel = Node("Panel", recordPanel.transform, false).transform;
            var pause = Add<Button>("Pause", panel);
            pause.onClick.Wire(recordPanel, nameof(RecordAudioPanel.PauseRecordHandler));
            Add<Button>("Stop", panel).onClick.Wire(recordPanel, nameof(RecordAudioPanel.StopRecord));
            // The Level slider serves as the microphone level. The pause label is the text on the
            // Pause button itself.
            recordPanel.Set("_panel", panel.gameObject).Set("_microphoneIndicator", Add<Slider>("Level", panel))
                .Set("_pauseRecordLabel", Add<Text>("Label", pause.transform)).Set("_recordingLabel", Add<Text>("Time", panel));

            var playerPanel = Add<PlayerOfRecordedAudio>("PlayerOfRecordedAudio", audio);
            panel = Node("Panel", playerPanel.transform, false).transform;
            var play = Add<Button>("PlayStop", panel);
            play.onClick.Wire(playerPanel, nameof(PlayerOfRecordedAudio.PlayStopAudio));
            Add<Button>("Rerecord", panel).onClick.Wire(playerPanel, nameof(PlayerOfRecordedAudio.RerecordAudio));
            Add<Button>("Import", panel).onClick.Wire(playerPanel, nameof(PlayerOfRecordedAudio.ImportAudio));
            // The label on PlayStop is the play/stop label; Progress and Time show the playback
            // position.
            playerPanel.Set("_panel", panel.gameObject).Set("_playStopLabel", Add<Text>("Label", play.transform))
                .Set("_progressBar", Add<Slider>("Progress", panel)).Set("_progressLabel", Add<Text>("Time", panel));

            // The cell template sits under the inactive Prefabs holder.
            var cell = AudioCellTemplate<AudioViewCell>("AudioCell", prefabs);
            TrackList<PresentationAudioTrackListViewController>("AudioTracks", audio, cell);
        }

        /// <summary>An audio track row: name, remove button, loudness slider and its popup.</summary>
        public static T AudioCellTemplate<T>(string name, Transform prefabs) where T : AudioViewCell
        {
            // An existing VolumePopup under the same holder is reused. Building several cell
            // templates there therefore shares one popup.
            var popup = prefabs.Find("VolumePopup")?.GetComponent<VolumePopup>();
            if (popup == null)
            {
                popup = Add<VolumePopup>("VolumePopup", prefabs);
                popup.Set("volumeLabel", Add<Text>("Percent", popup.transform));
            }
            var cell = Add<T>(name, prefabs);
            // Set walks base types, so these fields are found on the AudioViewCell base whatever T
            // is.
            return cell.Set("_nameField", Add<Text>("Name", cell.transform)).Set("_removeButton", Add<Button>("Remove", cell.transform))
                .Set("_loudnessSlider", Add<Slider>("Loudness", cell.transform)).Set("_loudnessPopupTemplate", popup);
        }

        /// <summary>A track list: its scroll rect with the rows under Content, the static row and the audio row template.</summary>
        public static T TrackList<T>(string name, Transform parent, AudioViewCell audioCell) where T : UI.TimelineBar.AudioTrackListViewController
        {
            var go = Node(name, parent);
            // The rows go under Content, which is the scroll rect's content.
            var scroll = Add<LoopVerticalScrollRect>("Scroll", go.transform);
            scroll.content = Add<RectTransform>("Content", scroll.transform);
            var list = go.AddComponent<T>();
            // The static row is a child of the list object, not of Content.
            list.Set("_scrollRect", scroll).Set("_staticViewCell", Add<TrackListStaticRow>("StaticRow", go.transform).gameObject)
                .Set("_audioCellTemplate", audioCell.gameObject);
            return list;
        }
    }
}
