/*
 * Shows the publish settings window and starts video creation when the user confirms. Show stores
 * the success callback and activates the object. OnEnable then gives the view a clone of the
 * stored settings and a command. When the command runs, it deactivates the object, and OnDisable
 * hides the window. A null result ends the flow with nothing saved. Any other result is saved to
 * storage and passed to the video creator, and failures are shown in an alert.
 */
using System;
using TelneMex.Models.PublishSettings;
using TelneMex.UI.Alerts;
using TelneMex.Views;
using TelneMex.Views.PublishSettings;
using TelneMex.Views.VideoCreator;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace TelneMex.ViewModels.PublishSettings
{
	public class PublishSettingsViewModel : MonoBehaviour
	{
		[SerializeField] private GameObject _view;

		[SerializeField]
		private GameObject _videoCreator;
		
		private UnityAction<string> OnSuccessfulExport { get; set; }
        
		private void OnEnable()
		{
			var command = new ReactiveCommand<IPublishSettingsModel>();

			var cloneable = PublishSettingsStorage.Singleton.Data as ICloneable;
			// Editing works on a clone, so the stored settings change only when the command
			// delivers a result.
			var model = cloneable.Clone () as IPublishSettingsModel;
			
			command.Subscribe(data =>
			{
				gameObject.SetActive(false);

				if (data == null)
				{
					return;
				}
				
				PublishSettingsStorage.Singleton.SetData(data);
				
				// OnSuccessfulExport is read when the command runs, so it holds the callback given
				// to the latest Show.
				_videoCreator.GetComponent<IVideoCreator>().CreateVideo(data, OnSuccessfulExport,
					message =>
					{
						Alert.Build(AlertType.Simple)
							.SetTitle("Attention").SetText(message).Display();
					},() => {});

			});

			_view.GetComponent<IPublishSettingsProcessor>().SetData(model);
			_view.GetComponent<ICommandReceiver>().SetCommand(command);
			_view.GetComponent<IWindowHidden>().ShowWindow();
		}

		private void OnDisable()
		{
			_view.GetComponent<IWindowHidden>().HideWindow();
		}

		
		public void Show(UnityAction<string> action)
		{
			OnSuccessfulExport = action;
			
			gameObject.SetActive(true);
		}

	}
}
