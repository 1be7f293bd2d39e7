// The WorkingRegion scene's part for export: publish wizard, VideoCreator, PublishPanel.
using TelneMex.Audio;
using TelneMex.ExportVideo;
using TelneMex.UI.FullScreenProgressbar;
using TelneMex.UI.Publish;
using TelneMex.ViewModels.PublishSettings;
using TelneMex.Views.PublishSettings;
using UnityEngine;
using UnityEngine.UI;
using static TelneMex.Player.SceneKit;

namespace TelneMex.Player
{
    /// <summary>
    /// Adds the export part under a new "Export" node. It depends on WorkingRegionBase, which
    /// supplies the progress bar and the "RenderCamera" child, so it must run after
    /// WorkingRegionBase.Build.
    /// </summary>
    public static class WorkingRegionExport
    {
        public static void Build(Transform root)
        {
            var export = Node("Export", root).transform;
            Add<TimelineAudioGenerator>("TimelineAudioGenerator", export);
            // If root has no "RenderCamera" child, Find returns null and GetComponent throws, so
            // the base's child name is a precondition here.
            var videoCreator = Add<VideoCreator>("VideoCreator", export).Set("_progressbar", Find<FullScreenProgressbarController>(root))
                .Set("_renderCamera", root.Find("RenderCamera").GetComponent<Camera>());

            // The view model, the wizard and both windows start inactive: Show and ShowWindow rely on OnEnable.
            var viewModel = Add<PublishSettingsViewModel>("PublishSettings", export, false);
            var wizard = Add<PublishResolutionSettingsWizard>("PublishWizard", export, false);
            // The view model receives GameObjects, not components: the wizard's object and
            // VideoCreator's object.
            viewModel.Set("_view", wizard.gameObject).Set("_videoCreator", videoCreator.gameObject);
            // Both windows are built inactive and handed to the wizard as GameObjects.
            wizard.Set("_publishSettingsWindow", SettingsWindow(export).gameObject)
                .Set("_publishResolutionWindow", ResolutionWindow(export).gameObject);

            // The panel starts inactive and holds the same view model that drives the wizard.
            var panel = Add<PublishPanel>("PublishPanel", export, false).Set("_publishSettings", viewModel);
            Add<Button>("OpenVideo", panel.transform).onClick.Wire(panel, nameof(PublishPanel.OnOpenVideo));
            Add<Button>("ShowInFolder", panel.transform).onClick.Wire(panel, nameof(PublishPanel.OnShowInFolder));
            // PublishButton sits directly under Export, outside the inactive panel, so it is
            // active from the start while the panel is not.
            Add<Button>("PublishButton", export).onClick.Wire(panel, nameof(PublishPanel.OnPublish));
        }

        /// <summary>
        /// Builds the settings window with two panels switched by tabs. QualityPanel is created
        /// active and MetadataPanel inactive, so the quality page is the one visible first.
        /// </summary>
        private static PublishSettingsView SettingsWindow(Transform parent)
        {
            var view = Add<PublishSettingsView>("PublishSettingsView", parent, false);
            var window = view.transform;
            Add<Button>("SelectFolder", window).onClick.Wire(view, nameof(PublishSettingsView.OnSelectFolder));
            var qualityPanel = Node("QualityPanel", window).transform;
            var metadataPanel = Node("MetadataPanel", window, false).transform;
            // Each tab toggle shows or hides its own panel.
            var qualityTab = Tab("QualityTab", window, qualityPanel);
            var metadataTab = Tab("MetadataTab", window, metadataPanel);
            var fileName = Field("FileName", qualityPanel, view, nameof(PublishSettingsView.OnEndEditFileName));
            var quality = Add<Slider>("VideoQuality", qualityPanel);
            quality.minValue = 0;
            // The slider is limited to whole numbers from 0 to 51. Its handler is wired to
            // onValueChanged, so it runs on every step of a drag, not only when the drag ends.
            quality.maxValue = 51;
            quality.wholeNumbers = true;
            quality.onValueChanged.Wire(view, nameof(PublishSettingsView.OnEndEditVideoQuality));
            var metadata = Add<Toggle>("EnableMetadata", metadataPanel);
            metadata.onValueChanged.Wire(view, nameof(PublishSettingsView.OnMetaEnableToggleChanged));
            // All fields of the view are filled in one chain. The Title, Description and Keywords
            // inputs are created inline and wired to their own end-edit handlers.
            view.Set("_folderPathText", Add<Text>("FolderPath", window)).Set("_fileNameText", fileName)
                .Set("_videoQualitySlider", quality).Set("_enableMetadataToggle", metadata)
                .Set("_titleText", Field("Title", metadataPanel, view, nameof(PublishSettingsView.OnEndEditTitle)))
                .Set("_descriptionText", Field("Description", metadataPanel, view, nameof(PublishSettingsView.OnEndEditDescription)))
                .Set("_keywordsText", Field("Keywords", metadataPanel, view, nameof(PublishSettingsView.OnEndEditKeywords)))
                .Set("_qualityToggle", qualityTab).Set("_metadataToggle", metadataTab);
            Add<Button>("Next", window).onClick.Wire(view, nameof(PublishSettingsView.OnNextClick));
            Add<Button>("Close", window).onClick.Wire(view, nameof(PublishSettingsView.OnCloseClick));
            return view;
        }

        /// <summary>
        /// Builds the resolution window: a preset dropdown plus width and height inputs.
        /// </summary>
        private static PublishResolutionView ResolutionWindow(Transform parent)
        {
            var view = Add<PublishResolutionView>("PublishResolutionView", parent, false);
            var window = view.transform;
            var presets = Add<Dropdown>("Presets", window);
            presets.onValueChanged.Wire(view, nameof(PublishResolutionView.OnPresetSelected));
            var width = Field("Width", window, view, nameof(PublishResolutionView.OnEndInputSize));
            // Each size field is wired twice. Finishing an edit on either one calls the shared
            // OnEndInputSize, and each keystroke goes to the handler for that field's own axis.
            width.onValueChanged.Wire(view, nameof(PublishResolutionView.OnWidthValueChanged));
            var height = Field("Height", window, view, nameof(PublishResolutionView.OnEndInputSize));
            height.onValueChanged.Wire(view, nameof(PublishResolutionView.OnHeightValueChanged));
            // NonNegative returns the field it is called on, so the wrapped fields are the ones
            // the view stores.
            view.Set("_resolutionPresetSelector", presets).Set("_widthInputField", width.NonNegative()).Set("_heightInputField", height.NonNegative());
            Add<Button>("Next", window).onClick.Wire(view, nameof(PublishResolutionView.OnNextClick));
            Add<Button>("Close", window).onClick.Wire(view, nameof(PublishResolutionView.OnCloseClick));
            return view;
        }

        /// <summary>A tab toggle that shows its panel while on.</summary>
        private static Toggle Tab(string name, Transform parent, Transform panel)
        {
            var toggle = Add<Toggle>(name, parent);
            // The toggle's bool is passed straight to SetActive, so switching the toggle on
            // activates the panel and switching it off deactivates it.
            toggle.onValueChanged.Wire(panel.gameObject, nameof(GameObject.SetActive));
            return toggle;
        }

        /// <summary>
        /// Creates an input field and routes its end-of-edit event to the named method on the
        /// handler. It returns the field so callers can store it or wire more events.
        /// </summary>
        private static InputField Field(string name, Transform parent, Object handler, string onEndEdit)
        {
            var field = Add<InputField>(name, parent);
            field.onEndEdit.Wire(handler, onEndEdit);
            return field;
        }
    }
}
