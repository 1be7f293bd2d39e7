/*
 * Offers two ways to bring a video into the video manager found on a configured GameObject. One
 * picks a local file through a native open dialog that starts in the last import folder, kept in
 * PlayerPrefs, or the user's Documents folder. The other opens a Pixabay search, allowed only when
 * the first stored auth record has the Agency flag. Both hide the window once the import or search
 * has started.
 */
using System;
using System.IO;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.LorviVik.Models;
using TelneMex.UI.Alerts;
using TelneMex.ViewModels.PixabayVideo;
using JetBrains.Annotations;
using SFB;
using UnityEngine;

namespace TelneMex.Views.Video
{
	/// <summary>
	/// Manager for adding media in Video bar on Presentation Editor
	/// </summary>
	public class AddVideoPanel : MonoBehaviour, IWindowHidden
	{
		#region constants

		private const string _VIDEO_IMPORT_PATH_KEY = "VideoImportPath";

		#endregion

		#region fields

		[SerializeField]
		private PixabayVideoSearchViewModel _pixabayVideoSearchViewModel;

		[SerializeField]
		private GameObject _videoManagerObject;
		
		#endregion

		#region methods

		public void ImportLocalVideo()
		{
			var paths = StandaloneFileBrowser.OpenFilePanel("Select video for import", LoadPath(), Constants.VideoFileTypeFilter, false);
			// With no path selected, nothing is imported and the window stays open.
			if (paths.Length <= 0)
				return;

			string path = paths[0];
			if (string.IsNullOrEmpty(path))
			{
				return;
			}

			// Only the directory is remembered, as the start folder of the next dialog.
			SavePath(path);

			var manager = _videoManagerObject.GetComponent<IVideoManager>();
			// No completion action for a local file, unlike the Pixabay path, which passes one
			// that deletes its temporary file.
			manager.ImportVideo(new Uri(path), null);
			HideWindow();
		}

		public void OpenPixabaySearchVideo()
		{
			// Only the first stored auth record is checked; with none, agency stays false and the
			// warning is shown.
			var authValues = Configuration.MainStorage.Query<AuthData>().ToArray();
			var agency = false;

			if (authValues.Any())
			{
				var authData = Configuration.MainStorage.Get<AuthData>(authValues[0]);
				agency = authData != null && authData.HasAgency;
			}

			if (!agency)
			{
				Alert.ShowWarningMessage("You can't use Pixabay without Agency product on account");
				return;
			}

			_pixabayVideoSearchViewModel.OpenWindow(temporaryFile =>
			{
				var manager = _videoManagerObject.GetComponent<IVideoManager>();
				// Each file delivered by the search is imported with a callback that deletes that
				// temporary file.
				manager.ImportVideo(new Uri(temporaryFile), () => File.Delete(temporaryFile));
			});

			// The panel hides without waiting for the search to deliver a file.
			HideWindow();
		}

		#endregion

		#region private methods

		private static void SavePath(string path)
		{
			var directory = Path.GetDirectoryName(path);
			PlayerPrefs.SetString(_VIDEO_IMPORT_PATH_KEY, directory);
		}

		private static string LoadPath()
		{
			return PlayerPrefs.GetString(_VIDEO_IMPORT_PATH_KEY, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
		}

		#endregion

		#region IWindowHidden implementation

		public void ShowWindow()
		{
			gameObject.SetActive(true);
		}

		public void HideWindow()
		{
			gameObject.SetActive(false);
		}

		#endregion
	}
}
