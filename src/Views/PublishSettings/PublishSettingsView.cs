/*
 * Edits the destination folder, file name, video quality and metadata of a mutable publish model.
 * Each end-edit or change handler writes straight into the model. Invalid folder or name input
 * raises an alert and leaves the model as it was. Next builds the target path and asks before
 * overwriting an existing file. Only when it proceeds does it store the folder in PlayerPrefs and
 * send the model through the command; Close sends null.
 */
using System.IO;
using TelneMex.Models.PublishSettings;
using TelneMex.UI.Alerts;
using TelneMex.Utils.WindowManager;
using JetBrains.Annotations;
using SFB;
using System.Text.RegularExpressions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Views.PublishSettings
{
    public class PublishSettingsView : UiWindow, IPublishSettingsProcessor, ICommandReceiver, IWindowHidden
    {
        [Header("Publish Settings")] [SerializeField]
        private Text _folderPathText = null;

        [SerializeField] private InputField _fileNameText = null;
        [SerializeField] private Slider _videoQualitySlider = null;
        [Header("MetaData")] [SerializeField] private Toggle _enableMetadataToggle = null;
        [SerializeField] private InputField _titleText = null;
        [SerializeField] private InputField _descriptionText = null;
        [SerializeField] private InputField _keywordsText = null;


        [Header("Tabs")] [SerializeField] private Toggle _qualityToggle = null;
        [SerializeField] private Toggle _metadataToggle = null;
        private ReactiveCommand<IPublishSettingsModel> _command;

        /// <summary>
        /// Set by SetData. If the model passed in is not mutable it stays null and the view is left
        /// unchanged.
        /// </summary>
        private IPublishSettingsModelMutable _data;

        public void SetCommand<T>(ReactiveCommand<T> command)
        {
            _command = command as ReactiveCommand<IPublishSettingsModel>;
        }

        public void SetData(IPublishSettingsModel data)
        {
            SetViewFromData(data);
        }

        private void SetViewFromData(IPublishSettingsModel data)
        {
            _data = data as IPublishSettingsModelMutable;
            if (_data == null)
                return;

            SetDestinationFolderView(data.DestPath);
            SetFileName(data.FileName);
            _videoQualitySlider.value = data.VideoQuality;
            _titleText.text = data.MetaTitle;
            _descriptionText.text = data.MetaDescription;
            _keywordsText.text = data.MetaKeywords;
            _enableMetadataToggle.isOn = data.IsMetaEnabled;
        }

        [UsedImplicitly]
        public void OnSelectFolder()
        {
            // The folder dialog opens at the current destination. An empty result or a blank first
            // path keeps the old folder and shows an alert.
            var paths = StandaloneFileBrowser.OpenFolderPanel("Open folder", _data.DestPath, false);
            if (paths.Length <= 0 || paths[0].Trim().Length == 0)
            {
                Alert.Build(AlertType.Simple).SetTitle("Attention").SetText("There are no selected folders").Display();
                return;
            }

            var path = paths[0];

            _data.DestPath = path;
            SetDestinationFolderView(path);
        }

        [UsedImplicitly]
        public void OnEndEditTitle(string value)
        {
            _data.MetaTitle = value;
        }

        [UsedImplicitly]
        public void OnEndEditDescription(string value)
        {
            _data.MetaDescription = value;
        }

        [UsedImplicitly]
        public void OnEndEditKeywords(string value)
        {
            _data.MetaKeywords = value;
        }

        [UsedImplicitly]
        public void OnEndEditFileName(string value)
        {
            // A blank or whitespace-only name puts the stored name back into the field and alerts.
            if (value.Trim().Length == 0)
            {
                SetFileName(_data.FileName);
                Alert.Build(AlertType.Simple).SetTitle("Attention").SetText("Field with filename cannot be empty")
                    .Display();
                return;
            }

            // Forbids / \ : * ? " < > | + % ! @ and newlines anywhere, and also a final space or
            // dot. So "clip 1" passes, while "clip." and "clip?" are rejected and the stored name
            // is restored.
            var checkInput = Regex.IsMatch(value, @"^[^\/\\:\*\?\""<>|\+%!@\n]*[^\/\\:\*\?\""<>|\+%!@\s\n\.]$");
            if (!checkInput)
            {
                SetFileName(_data.FileName);
                Alert.Build(AlertType.Simple).SetTitle("Attention").SetText("invalid characters in a filename")
                    .Display();
                return;
            }

            _data.FileName = value;
        }

        [UsedImplicitly]
        public void OnEndEditVideoQuality(float value)
        {
            // The slider's float is rounded to a whole quality value; for example, 74.6 becomes
            // 75.
            _data.VideoQuality = Mathf.RoundToInt(value);
        }

        [UsedImplicitly]
        public void OnMetaEnableToggleChanged(bool value)
        {
            _data.IsMetaEnabled = value;
        }

        private void SetDestinationFolderView(string value)
        {
            // Paths longer than MAX_FOLDER_PATH_LENGTH are shown cut to that length with an
            // ellipsis. The model still keeps the full path.
            _folderPathText.text = value.Length <= PublishSettingsConstants.MAX_FOLDER_PATH_LENGTH ? value : value.Substring(0, PublishSettingsConstants.MAX_FOLDER_PATH_LENGTH) + "…";
        }

        private void SetFileName(string value)
        {
            _fileNameText.text = value;
            // Forces the label to redraw at once so the displayed name matches the field text
            // right after it is set.
            _fileNameText.ForceLabelUpdate();
        }

        [UsedImplicitly]
        public void OnNextClick()
        {
            // The target is DestPath joined with FileName plus the exporter's extension, for
            // example folder/clip + ".mp4".
            var filepath = Path.Combine(_data.DestPath, _data.FileName + _data.Exporter.FileExtension);
            if (!File.Exists(filepath))
            {
                PlayerPrefs.SetString("LastPublishPath", _data.DestPath);
                _command.Execute(_data);
            }
            else
            {
                // Only the Overwrite button proceeds, repeating the same save-and-send steps. The
                // other choice does nothing and the window stays open.
                Alert.Build(AlertType.YesNo).SetTitle("Attention")
                    .SetText("Video file already exsists. Do you want to replace it?")
                    .SetFirstButtonText("Overwrite").SetFirstButtonCallback(delegate
                    {
                        PlayerPrefs.SetString("LastPublishPath", _data.DestPath);
                        _command.Execute(_data);
                    }).Display();
            }
        }

        [UsedImplicitly]
        public void OnCloseClick()
        {
            _command.Execute(null);
        }


        public override void ShowWindow()
        {
            // Listeners are invoked explicitly so the quality tab is shown and the metadata tab
            // hidden each time, even when the toggles already had those values.
            _qualityToggle.isOn = true;
            _qualityToggle.onValueChanged.Invoke(true);

            _metadataToggle.isOn = false;
            _metadataToggle.onValueChanged.Invoke(false);

            base.ShowWindow();
            gameObject.SetActive(true);
        }

        public override void HideWindow()
        {
            base.HideWindow();
            gameObject.SetActive(false);
        }
    }
}
