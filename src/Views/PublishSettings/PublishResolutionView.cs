/*
 * Lets the user choose a resolution preset or type width and height, and keeps the size on a
 * mutable model within limits. The upper limit depends on an agency flag read from the first
 * stored AuthData entry. Presets with SaveAspectRatio derive one side from the other. Whenever the
 * view writes to the dropdown or the input fields itself, it swaps in empty events so its own
 * handlers do not fire. Next sends the model through the command, and Close or Esc sends null.
 */
using System.Collections.Generic;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.Models.PublishSettings;
using TelneMex.UI.Alerts;
using TelneMex.Utils.WindowManager;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Views.PublishSettings
{
    public class PublishResolutionView : UiWindow, IPublishSettingsProcessor, ICommandReceiver, IWindowHidden
    {
        /// <summary>
        /// Each side must be at least 100. The maximum is 1920 without agency and 7680 with it.
        /// </summary>
        private const int _MIN_SIDE_RESOLUTION = 100;
        private const int _MAX_SIDE_RESOLUTION_NO_AGENCY = 1920;
        private const int _MAX_SIDE_RESOLUTION = 7680;

        /// <summary>
        /// These empty events are swapped in while values are written from code, so listeners set
        /// in the editor are not called.
        /// </summary>
        private readonly Dropdown.DropdownEvent _emptyDropdownEvent = new Dropdown.DropdownEvent();
        private readonly InputField.OnChangeEvent _emptyInputChangeEvent = new InputField.OnChangeEvent();


        private ReactiveCommand<IPublishSettingsModel> _command;
        private IPublishResolutionSettingsMutable _data;

        [SerializeField] private InputField _heightInputField;
        /// <summary>
        /// Holds the presets in the same order as the dropdown options, so the dropdown index
        /// selects from this array.
        /// </summary>
        private KeyValuePair<System.Guid, IResolutionPreset>[] _presetList;
        [SerializeField] private Dropdown _resolutionPresetSelector;
        [SerializeField] private InputField _widthInputField;
        private bool _hasAgency = false;
        /// <summary>
        /// Chosen in FillPresetList from the agency flag and used as the clamp bound in
        /// CalculateSize.
        /// </summary>
        private int _maxSideResolutionLimit = _MAX_SIDE_RESOLUTION_NO_AGENCY;

        public void SetCommand<T>(ReactiveCommand<T> command)
        {
            _command = command as ReactiveCommand<IPublishSettingsModel>;
        }

        public void SetData([CanBeNull] IPublishSettingsModel data)
        {
            // A null model closes the view by sending null, so SetCommand must have been called
            // first.
            if (data == null)
            {
                OnCloseClick();
                return;
            }

            _data = data as IPublishResolutionSettingsMutable;
            SetInputSizeValue(_widthInputField, _data.Width);
            SetInputSizeValue(_heightInputField, _data.Height);
        }

        /// <summary>
        /// On each enable the presets are rebuilt, the selection is reset to index 0 and both
        /// fields are unlocked. CalculateSize then clamps the current model against preset 0, so
        /// data must be set and the collection must not be empty.
        /// </summary>
        private void OnEnable()
        {
            FillPresetList();
            _widthInputField.interactable = true;
            _heightInputField.interactable = true;

            CalculateSize();
        }

        private void FillPresetList()
        {
            // Only the first stored AuthData entry decides the agency flag. With no entries,
            // agency is off.
            var keys = Configuration.MainStorage.Query<LorviVik.Models.AuthData>().ToArray();
            if (keys.Any())
            {
                var authData = Configuration.MainStorage.Get<LorviVik.Models.AuthData>(keys[0]);
                _hasAgency = authData != null && authData.HasAgency;
            }
            else
            {
                _hasAgency = false;
            }

            _maxSideResolutionLimit = _hasAgency ? _MAX_SIDE_RESOLUTION : _MAX_SIDE_RESOLUTION_NO_AGENCY;
            var collection = PublishResolutionStorage.Singleton.GetCollection(_hasAgency);
            _resolutionPresetSelector.ClearOptions();
            _presetList = collection.ToArray();
            _resolutionPresetSelector.AddOptions(_presetList.Select(item => item.Value.Name).ToList());

            // The value-changed listener is swapped out so that resetting the selection to 0 does
            // not call OnPresetSelected and overwrite the model.
            var eventDelegate = _resolutionPresetSelector.onValueChanged;
            _resolutionPresetSelector.onValueChanged = _emptyDropdownEvent;
            _resolutionPresetSelector.value = 0;
            _resolutionPresetSelector.onValueChanged = eventDelegate;
        }

        [UsedImplicitly]
        public void OnPresetSelected(int index)
        {
            var preset = _presetList[index].Value;

            // Mutable presets keep the size already in the model. Every other preset copies its
            // own fixed width and height into it.
            if (!(preset is IResolutionPresetMutable))
            {
                _data.Height = preset.Height;
                _data.Width = preset.Width;
            }

            CalculateSize();
            var presetIsEditable = preset is ResolutionPresetEditable;
            // With SaveAspectRatio the width is always locked, because OnHeightValueChanged
            // derives it. Height is editable only for ResolutionPresetEditable.
            _widthInputField.interactable = preset.SaveAspectRatio ? false : presetIsEditable;
            _heightInputField.interactable = presetIsEditable;
        }

        [UsedImplicitly]
        public void OnWidthValueChanged(string value)
        {
            // Text that is not a number is ignored. No clamping happens here; it runs in
            // OnEndInputSize.
            if (!int.TryParse(value, out var width))
                return;
            _data.Width = width;
        }

        [UsedImplicitly]
        public void OnHeightValueChanged(string value)
        {
            if (!int.TryParse(value, out var height))
                return;
            _data.Height = height;
            var preset = _presetList[_resolutionPresetSelector.value].Value;
            if (!preset.SaveAspectRatio)
                return;

            // Width follows from height and the preset ratio. For example, height 1080 at ratio
            // 16/9 gives width 1920, which is written back without firing the width handler.
            _data.Width = Mathf.RoundToInt(_data.Height * preset.AspectRatio);
            SetInputSizeValue(_widthInputField, _data.Width);
        }

        [UsedImplicitly]
        public void OnEndInputSize(string value)
        {
            CalculateSize();
        }

        private void CalculateSize()
        {
            // Free presets clamp each side on its own. Ratio presets clamp only the longer side
            // (width if strictly wider, otherwise height) and derive the other side from it.
            // Example without agency: 4000x2000 at ratio 2 becomes 1920 wide, then height 1920/2 =
            // 960.
            var preset = _presetList[_resolutionPresetSelector.value].Value;
            if (!preset.SaveAspectRatio)
            {
                _data.Height = Mathf.Clamp(_data.Height, _MIN_SIDE_RESOLUTION, _maxSideResolutionLimit);
                _data.Width = Mathf.Clamp(_data.Width, _MIN_SIDE_RESOLUTION, _maxSideResolutionLimit);
            }
            else
            {
                if (_data.Width > _data.Height)
                {
                    _data.Width = Mathf.Clamp(_data.Width, _MIN_SIDE_RESOLUTION, _maxSideResolutionLimit);
                    _data.Height = Mathf.RoundToInt(_data.Width / preset.AspectRatio);
                }
                else
                {
                    _data.Height = Mathf.Clamp(_data.Height, _MIN_SIDE_RESOLUTION, _maxSideResolutionLimit);
                    _data.Width = Mathf.RoundToInt(_data.Height * preset.AspectRatio);
                }
            }

            SetInputSizeValue(_widthInputField, _data.Width);
            SetInputSizeValue(_heightInputField, _data.Height);
        }

        private void SetInputSizeValue(InputField filed, int value)
        {
            // The field's listener is set aside while its text is written, so OnWidthValueChanged
            // and OnHeightValueChanged are not re-entered.
            var dataCallback = filed.onValueChanged;
            filed.onValueChanged = _emptyInputChangeEvent;
            filed.text = value.ToString();
            filed.onValueChanged = dataCallback;
        }

        [UsedImplicitly]
        public void OnNextClick()
        {
            _command.Execute(_data as IPublishSettingsModel);
        }

        [UsedImplicitly]
        public void OnCloseClick()
        {
            _command.Execute(null);
        }

        public override void ShowWindow()
        {
            base.ShowWindow();
            gameObject.SetActive(true);
        }

        public override void HideWindow()
        {
            base.HideWindow();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Esc acts like the close button and sends null through the command.
        /// </summary>
        public override void OnEscKeyCode()
        {
            base.OnEscKeyCode();
            OnCloseClick();
        }
    }
}
