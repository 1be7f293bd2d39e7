/*
 * Shows Pixabay results as cells matched by Pixabay id. LoadPixabayPreviewImages destroys cells
 * whose id is absent from the new list and adds cells for new ids, leaving the rest. Each new cell
 * gets its thumbnail from Pixabay storage under its ThumbnailId, or downloads it from the preview
 * URL and caches it there. The coroutine does all its work before its single yield.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.Pixabay;
using TelneMex.Utils;
using TelneMex.Utils.UI;
using UnityEngine;

namespace TelneMex.UI.MediaLibrary
{
	public class MediaLibraryWebImagesManager : MediaLibraryBaseManager
	{
		public MediaLibraryWebImagesManager()
		{
		}

		internal IEnumerator LoadPixabayPreviewImages(PixabayData[] dataList)
		{
			RemoveRedudantItems(dataList);
			AddLuckingItems(dataList);

			yield return null;
		}

		private void RemoveRedudantItems(PixabayData[] dataList)
		{
			var redundantItems = new List<MediaLibraryWebElement>();
			foreach (var child in MediaLibraryElementsList)
			{
				// The cast assumes every cell in the list is a web element.
				var element = (MediaLibraryWebElement)child;
				if (dataList.Any(data => data.Id.Equals(element.PixabayData.Id)))
					continue;

				redundantItems.Add(element);
			}

			foreach (var badItem in redundantItems)
			{
				// Coroutines are stopped before the cell is destroyed.
				badItem.StopAllCoroutines();
				Destroy(badItem.gameObject);
				MediaLibraryElementsList.Remove(badItem);
			}
		}

		private void AddLuckingItems(IEnumerable<PixabayData> dataList)
		{
			foreach (var data in dataList)
			{
				var id = data.Id;
				if (MediaLibraryElementsList.Any(
					element => ((MediaLibraryWebElement)element).PixabayData.Id.Equals(id)))
					continue;

				// A caption such as "640x427" shows the web-format size.
				var imageSize = data.WebformatWidth + "x" + data.WebformatHeight;
				var item = CreateCell(imageSize) as MediaLibraryWebElement;
				// Init needs the ThumbnailId that this setter derives.
				item.PixabayData = data;
				item.transform.SortByName();

				TaskUtil.RunSafeInBackground(() => Init(item));
			}
		}

		public void Clear()
		{
			foreach (var item in MediaLibraryElementsList) Destroy(item.gameObject);
			Placeholder.gameObject.SetActive(true);

			MediaLibraryElementsList.Clear();
		}

		/// <summary>
		/// Runs in the background. The null and active checks skip cells destroyed or hidden
		/// meanwhile, for instance by a later result list; Unity's equality treats a destroyed
		/// object as null.
		/// </summary>
		private void Init(MediaLibraryWebElement element)
		{
			var container = Configuration.PixabayStorage;
			if (container.Contains<Texture2D>(element.ThumbnailId, false))
			{
				var texture = container.Get<Texture2D>(element.ThumbnailId);
				TaskUtil.RunSafeInMainThread(() =>
				{
					if (element == null || element.gameObject == null || !element.gameObject.activeSelf)
						return;
					element.Texture = texture;
					element.ActivityIndicatorActive = false;
				});
			}
			else
			{
				FileLoader.LoadFile(new System.Uri(element.PixabayData.PreviewUrl),
					delegate(WWW www)
					{
						var texture = www.texture;
						// Caching runs in the background while the texture is shown at once.
						TaskUtil.RunSafeInBackground(() => { container.Put(texture, element.ThumbnailId); });

						if (element == null || element.gameObject == null || !element.gameObject.activeSelf)
							return;

						element.Texture = texture;
						element.ActivityIndicatorActive = false;
					},
					message =>
					{
						// A failed download removes the cell.
						element.ActivityIndicatorActive = false;
						RemoveImage(element);
					});
			}
		}
	}
}
