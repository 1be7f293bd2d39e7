/*
 * Runs a two-step publish flow: settings first, then resolution. When enabled with both data and a
 * command already set, it gives the settings window a fresh command and shows it. When that window
 * reports a model, the wizard hides it, wires the resolution window to a second command and shows
 * it. The second command's result goes straight to the outer command. A null reply from the
 * settings window is passed on as null. SetCommand and SetData must be called before the object is
 * enabled, and disabling hides both windows.
 */
using TelneMex.Models.PublishSettings;
using TelneMex.Utils.WindowManager;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

namespace TelneMex.Views.PublishSettings
{
    public class PublishResolutionSettingsWizard : MonoBehaviour, IPublishSettingsProcessor, ICommandReceiver, IWindowHidden
    {
        [SerializeField] private GameObject _publishResolutionWindow;

        [SerializeField] private GameObject _publishSettingsWindow;

        private ReactiveCommand<IPublishSettingsModel> _command;
        private IPublishSettingsModel _data;

        public void SetCommand<T>(ReactiveCommand<T> command)
        {
            // If T is not IPublishSettingsModel the cast gives null, and OnEnable then skips the
            // whole flow.
            _command = command as ReactiveCommand<IPublishSettingsModel>;
        }

        public void SetData([NotNull] IPublishSettingsModel data)
        {
            _data = data;
        }

        private void OnEnable()
        {
            if (_data == null || _command == null)
                return;

            // A new command is built on each enable and handed to the settings window, replacing
            // whatever command it held before.
            var publishSettingsCommand = new ReactiveCommand<IPublishSettingsModel>();
            publishSettingsCommand.Subscribe(delegate(IPublishSettingsModel settingsData)
            {
                if (settingsData == null)
                {
                    _command.Execute(null);
                    return;
                }

                // The settings window is hidden before the resolution window appears, so only one
                // step is visible at a time.
                _publishSettingsWindow.GetComponent<IWindowHidden>().HideWindow();
                var publishResolutionCommand = new ReactiveCommand<IPublishSettingsModel>();
                publishResolutionCommand.Subscribe(delegate(IPublishSettingsModel resolutionData)
                {
                    _command.Execute(resolutionData);
                });

                _publishResolutionWindow.GetComponent<ICommandReceiver>().SetCommand(publishResolutionCommand);
                // Data has to be set before ShowWindow activates the resolution view, because its
                // OnEnable clamps the size held in that data.
                _publishResolutionWindow.GetComponent<IPublishSettingsProcessor>().SetData(settingsData);
                _publishResolutionWindow.GetComponent<IWindowHidden>().ShowWindow();
            });
            _publishSettingsWindow.GetComponent<ICommandReceiver>().SetCommand(publishSettingsCommand);
            _publishSettingsWindow.GetComponent<IPublishSettingsProcessor>().SetData(_data);
            _publishSettingsWindow.GetComponent<IWindowHidden>().ShowWindow();
        }

        private void OnDisable()
        {
            _publishResolutionWindow.GetComponent<IWindowHidden>().HideWindow();
            _publishSettingsWindow.GetComponent<IWindowHidden>().HideWindow();
        }

        public void ShowWindow()
        {
            gameObject.SetActive(true);
        }

        public void HideWindow()
        {
            gameObject.SetActive(false);
        }
    }
}
