/*
 * A library cell for one Pixabay result. Setting PixabayData derives the cell's ids. Import makes
 * the web-format image available as a texture in the current presentation's container. If the
 * texture is absent, it downloads the image, caches it and reports the result through the
 * callback. SaveAs downloads the same image to a path the user picks.
 */
using System;
using System.IO;
using TelneMex.Core.Data;
using TelneMex.Pixabay;
using TelneMex.Presentations;
using TelneMex.Utils;
using SFB;
using UnityEngine;

namespace TelneMex.UI.MediaLibrary
{
	public class MediaLibraryWebElement : MediaLibraryElement
	{
		private PixabayData _pixabayData;

		public string ThumbnailId { get; private set; }

		public PixabayData PixabayData
		{
			get { return _pixabayData; }
			set
			{
				// Assigning data with the same Id leaves the ids unchanged. Id 123 gives ElementId
				// "pixabay-123" and ThumbnailId "thumb-pixabay-123".
				if (_pixabayData != null && _pixabayData.Id.Equals(value.Id)) return;
				_pixabayData = value;
				ElementId = "pixabay-" + _pixabayData.Id;
				ThumbnailId = "thumb-" + ElementId;
			}
		}

		protected override void Import(Action<bool, int, int, string> callback)
		{
			var oid = ElementId;
			// The callback takes success, width, height and id; every failure reports false, 0, 0
			// and null.
			if (oid == null || PixabayData == null)
			{
				callback(false, 0, 0, null);
				return;
			}

			var container = Presentation.Current.Container;
			if (container.Contains<Texture2D>(oid, false))
			{
				// On a cache hit, the size comes from PixabayData rather than from a texture.
				callback(true, PixabayData.ImageWidth, PixabayData.ImageHeight, oid);
			}
			else
			{
				FileLoader.LoadFile(new Uri(PixabayData.WebformatUrl),
					delegate(WWW www)
					{
						// The WWW result is read in the loader callback, and only the texture is
						// passed to the background task.
						var texture = www.texture;
						TaskUtil.RunInBackground(() =>
							{
								try
								{
									// The callback fires only after both stores accept the
									// texture.
									container.Put(texture, oid);
									Configuration.PixabayStorage.Put(texture, oid);

									TaskUtil.RunSafeInMainThread(() =>
										callback(true, texture.width, texture.height, oid));
								}
								catch (Exception exception)
								{
									Debug.LogException(exception);
									TaskUtil.RunSafeInMainThread(() =>
										callback(false, 0, 0, null));
								}
							});
					}, message => { callback(false, 0, 0, null); });
			}
		}

		public void SaveAs()
		{
			// Starts in the last folder used, or in the personal folder the first time.
			var lastPath = PlayerPrefs.GetString("MediaLibraryLastLoadedImagePath",
				Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			var fileName = Path.GetFileName(_pixabayData.WebformatUrl);
			var savePath = StandaloneFileBrowser.SaveFilePanel("Save image as…", lastPath, fileName,
				Constants.MediaLibraryFileTypeFilter);
			// An empty path means the dialog was cancelled.
			if (savePath.Length == 0)
			{
				Debug.Log("saving image was canceled");
				return;
			}

			// The folder is remembered before the download, whether or not it succeeds.
			PlayerPrefs.SetString("MediaLibraryLastLoadedImagePath", Path.GetDirectoryName(savePath));

			var uri = new Uri(PixabayData.WebformatUrl);
			FileLoader.LoadFile(uri, delegate(WWW www)
			{
				var bytes = www.bytes;
				TaskUtil.RunInBackground(() =>
				{
					try
					{
						// FileMode.Create overwrites an existing file; write errors are only
						// logged.
						using (var stream = new FileStream(savePath, FileMode.Create, FileAccess.Write))
							stream.Write(bytes, 0, bytes.Length);
					}
					catch (Exception exception)
					{
						Debug.LogException(exception);
					}
				});
			}, Debug.LogError);
		}
	}
}
