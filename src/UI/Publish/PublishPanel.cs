/*
 * Shows publishing actions for a rendered presentation video. Once the settings dialog returns a
 * path, the panel opens the file or its folder, or uploads it. YouTube and Vidello uploads go
 * straight to their controllers. Vimeo and Wistia uploads first check availability, then store a
 * FileUploadStatus record; storage subscribers such as UploadController then pick that record up.
 */
using System.Diagnostics;
using System.IO;
using TelneMex.Core.Data;
using TelneMex.Models;
using TelneMex.UI.Alerts;
using TelneMex.ViewModels.PublishSettings;
using TelneMex.Vidello;
using TelneMex.Youtube;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace TelneMex.UI.Publish
{
	public class PublishPanel : MonoBehaviour
	{
		[SerializeField] private PublishSettingsViewModel _publishSettings;

		public string PresentationVideoPath { get; set; }

		[UsedImplicitly]
		public void OnPublish() => _publishSettings.Show(path => { PresentationVideoPath = path; gameObject.SetActive(true); });

		[UsedImplicitly]
		public void OnOpenVideo()
		{
			Process.Start(new ProcessStartInfo(PresentationVideoPath) { UseShellExecute = true });
		}

		[UsedImplicitly]
		public void OnShowInFolder()
		{
			// GetDirectoryName returns null for a root or null path, so an empty string is used
			// instead.
			Process.Start(new ProcessStartInfo(Path.GetDirectoryName(PresentationVideoPath) ?? string.Empty) { UseShellExecute = true });
		}

		[UsedImplicitly]
		public void OnYoutube()
		{
			YoutubeController.sharedInstance.TryUploadVideo(PresentationVideoPath);
		}

		[UsedImplicitly]
		public void OnVidello()
		{
			VidelloController.sharedInstance.TryUploadVideo(PresentationVideoPath);
		}

		[UsedImplicitly]
		public void OnVimeo()
		{
			if (!Configuration.IsVimeoAvailable)
			{
				Alert.Build(AlertType.Simple)
					.SetTitle("Attention")
					.SetText("For some reason, the Vimeo service is not available. Try again later.")
					.Display();

				return;
			}

			UploadVideo(FileUploadStatus.ProviderType.Vimeo);
		}
		
		[UsedImplicitly]
		public void OnWistia()
		{
			if (!Configuration.IsWistiaAvailable)
			{
				Alert.Build(AlertType.Simple)
					.SetTitle("Attention")
					.SetText("For some reason, the Wistia service is not available. Try again later.")
					.Display();

				return;
			}

			UploadVideo(FileUploadStatus.ProviderType.Wistia);
		}

		private void UploadVideo(FileUploadStatus.ProviderType provider)
		{
			var storage = Configuration.MainStorage;

			var item = new FileUploadStatus();
			item.Provider = provider;
			item.FullPath = PresentationVideoPath;
			// The display name is the file name without extension, e.g. "demo" for a path ending
			// in "demo.mp4".
			item.Name = Path.GetFileNameWithoutExtension(PresentationVideoPath);
			// Each upload gets a new GUID key, so repeated uploads of one file are tracked
			// separately.
			storage.Put(item, System.Guid.NewGuid().ToString());
		}
	}
}
