/*
 * Lets the user pick a recording device from a dropdown fed by MicrophoneInput's observable device
 * list, stores the choice through MicrophoneStorage, and starts the countdown that leads to
 * recording. While the panel is enabled, each new device list rebuilds the dropdown, tries to keep
 * the previously chosen device name selected, and then saves the selection. Confirming with a
 * device available runs the StartRecordAnimation countdown and hides this window. With no device,
 * an alert is shown instead.
 */
using System.Linq;
using TelneMex.UI.Alerts;
using TelneMex.Utils.WindowManager;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TelneMex.Audio.Record
{
    public class MicrophonePanel : UiWindow
    {
        /// <summary>
        /// Set in Awake to the most recently awakened instance; PlayerOfRecordedAudio.RerecordAudio
        /// reopens this window through it.
        /// </summary>
        public static MicrophonePanel Instance;
        private readonly MicrophoneStorage _microphoneStorage = new MicrophoneStorage();
        [SerializeField] private Dropdown _microphonesDropdown;

        [FormerlySerializedAs("panel")] [SerializeField] private GameObject _panel;
        /// <summary>
        /// Device names last pushed into the dropdown, where option i corresponds to _devices[i].
        /// Null until the first device list arrives.
        /// </summary>
        private string[] _devices;

        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            var microphoneInput = MicrophoneInput.Instance;
            // The subscription ends when the component is disabled, so enabling it again does not
            // add a second subscriber.
            microphoneInput.DevicesList
                .TakeUntilDisable(this)
                .Subscribe(devicesList =>
                {
                    // Keeps the previous choice by name. If the old list was ["A","B"] with "B"
                    // selected and the new list is ["B","C"], the old index 1 maps to the new
                    // index 0. A name that is no longer present gives -1, which falls back to the
                    // first entry.
                    if (_devices != null && _devices.Length > _microphonesDropdown.value)
                    {
                        var indexOf = devicesList.ToList().IndexOf(_devices[_microphonesDropdown.value]);
                        indexOf = indexOf < 0 ? 0 : indexOf;
                        FillInDropdownsListOfMicrophones(devicesList, indexOf);
                    }
                    else
                    {
                        FillInDropdownsListOfMicrophones(devicesList);
                    }

                    SaveSelectedMicrophone();
                });

            // When the panel is enabled again, the current dropdown choice from the list already
            // held is re-applied to MicrophoneInput.
            if (_devices == null || _devices.Length <= 0)
            {
                return;
            }

            MicrophoneInput.Instance.UpdateMicrophone(_devices[_microphonesDropdown.value]);
        }

        /// <summary>
        /// Replaces _devices and the options together so that dropdown indices and device names
        /// stay aligned. Options read like "Microphone #0: name".
        /// </summary>
        private void FillInDropdownsListOfMicrophones([NotNull] string[] devicesList, int newIndex = 0)
        {
            _devices = devicesList;
            var options = _devices.Select((microphoneName, deviceIndex) => $"Microphone #{deviceIndex}: {microphoneName}")
                .Select(optionValue => new Dropdown.OptionData(optionValue))
                .ToList();
            _microphonesDropdown.options = options;
            _microphonesDropdown.value = newIndex;
        }

        [UsedImplicitly]
        public void OnMicrophoneChanged(int index)
        {
            // Does nothing while no devices are known.
            if (_devices == null || _devices.Length <= 0 || _devices.Length <= _microphonesDropdown.value)
            {
                return;
            }

            MicrophoneInput.Instance.UpdateMicrophone(_devices[index]);
        }

        private void SaveSelectedMicrophone()
        {
            // Stores an empty name when the list is empty; the storage writes only when the name
            // actually changes.
            _microphoneStorage.CurrentMicrophoneName = _devices == null || _devices.Length <= 0
                ? string.Empty
                : _devices[_microphonesDropdown.value];
        }

        [UsedImplicitly]
        public void OpenRecordAudioPanel()
        {
            // The selection is saved before the countdown because RecordAudioPanel.ShowWindow
            // reads it back from storage when the countdown ends.
            if (_devices != null && _devices.Length > 0 && _devices.Length > _microphonesDropdown.value)
            {
                SaveSelectedMicrophone();
                StartCoroutine(StartRecordAnimation.Instance.AnimateText());
                HideWindow();
            }
            else
            {
                Alert.Build(AlertType.Simple)
                    .SetTitle("Attention")
                    .SetText("There is no available microphone. Please plug in a microphone.")
                    .Display();
            }
        }

        public override void ShowWindow()
        {
            base.ShowWindow();
            _panel.SetActive(true);
        }

        public override void HideWindow()
        {
            _panel.SetActive(false);
            // Closing this panel also ends any recording in progress.
            MicrophoneInput.Instance.StopRecord();
            base.HideWindow();
        }

        /// <summary>
        /// The Return key acts like the confirm button.
        /// </summary>
        public override void OnReturnKeyCode()
        {
            OpenRecordAudioPanel();
        }
    }
}
