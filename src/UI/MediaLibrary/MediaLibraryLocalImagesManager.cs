/*
 * Keeps the media library's cells in step with the ImageMetadata records in main storage.
 * Initialize adds a cell for each stored record and then subscribes, so later additions create
 * cells and removals or storage errors drop them. Each cell is filled off the main thread: its
 * metadata, then its thumbnail texture, with every UI change posted back to the main thread.
 * AddImage imports a file and stores its metadata under the new id. Clear unsubscribes, destroys
 * the cells and resets the flag, so Initialize can run again.
 */
using System;
using System.IO;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.Pixabay;
using TelneMex.UI.Alerts;
using TelneMex.Utils;
using TelneMex.Utils.UI;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.UI.MediaLibrary
{
	public class MediaLibraryLocalImagesManager : MediaLibraryBaseManager, IContainerListener
	{
		/// <summary>
		/// Set by Initialize and reset by Clear; while false, ObjectWasAdded ignores new records
		/// and Initialize is allowed to run.
		/// </summary>
		private bool _isInitialized;
		private string _libraryPath;

		public MediaLibraryLocalImagesManager()
		{
		}

		public void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
		{
			// Keys that are not strings are ignored.
			if (_isInitialized && key is string) AddItem(key as string);
		}

		public void ObjectWasModified<TKey, TValue>(object sender, TKey key, TValue value)
		{
		}

		public void ObjectWasRemoved<TKey>(object sender, TKey key, Type type)
		{
			var item = MediaLibraryElementsList.FirstOrDefault(element =>
								string.Equals(element.ElementId, key as string));
			if (item != null) RemoveImage(item);
		}

		/// <summary>
		/// A storage error on a record removes its cell, as a removal does.
		/// </summary>
		public void ObjectDidError<TKey, TError>(object sender, TKey key, TError error, Type type)
		{
			var item = MediaLibraryElementsList.FirstOrDefault(element =>
								string.Equals(element.ElementId, key as string));
			if (item != null) RemoveImage(item);
		}

		private void OnDestroy()
		{
			Configuration.MainStorage.SubscriberManager.Unsubcribe<ImageMetadata>(this);
		}

		public void Initialize()
		{
			if (_isInitialized) return;
			_isInitialized = true;

			var container = Configuration.MainStorage;
			// Records that already exist are added before subscribing.
			foreach (var oid in container.Query<ImageMetadata>()) AddItem(oid);

			container.SubscriberManager.Subscribe<ImageMetadata>(this);
		}

		public void Clear()
		{
			// Reset before teardown so additions reported from here on are ignored.
			_isInitialized = false;

			Configuration.MainStorage.SubscriberManager.Unsubcribe<ImageMetadata>(this);

			foreach (var item in MediaLibraryElementsList) Destroy(item.gameObject);
			Placeholder.gameObject.SetActive(true);

			// The list is emptied only after the loop above has finished iterating it.
			MediaLibraryElementsList.Clear();
		}

		private void AddItem(string oid)
		{
			// Matching on the id keeps AddItem from making a duplicate: a cell that already
			// carries this id, such as one made by AddImage, is filled in place.
			var item = MediaLibraryElementsList.FirstOrDefault(element =>
								string.Equals(element.ElementId, oid));

			if (item == null)
			{
				item = CreateCell(string.Empty);
				item.ElementId = oid;
				item.OnDeleteEvent = () => RemoveImage(item);
				item.ActivityIndicatorActive = true;
			}

			TaskUtil.RunInBackground(() => InitItem(item));
		}

		/// <summary>
		/// Runs on a background thread and reads storage there. The name is posted to the main
		/// thread before the thumbnail is read, so the cell is labelled and sorted before its
		/// texture arrives.
		/// </summary>
		private void InitItem(MediaLibraryElement item)
		{
			try
			{
				var container = Configuration.MainStorage;
				var metadata = container.Get<ImageMetadata>(item.ElementId);

				TaskUtil.RunSafeInMainThread(() =>
				{
					item.gameObject.name = metadata.Name;
					item.SetName(metadata.Name);
					item.transform.SortByName();
				});

				var texture = container.Get<Texture2D>(metadata.ThumbnailId);

				TaskUtil.RunSafeInMainThread(() =>
				{
					item.Texture = texture;
					item.ActivityIndicatorActive = false;
				});
			}
			catch (Exception exception)
			{
				// Any failure, such as missing metadata or a missing thumbnail, logs the exception
				// and removes the cell on the main thread.
				Debug.LogException(exception);
				TaskUtil.RunSafeInMainThread(() => RemoveImage(item));
			}
		}

		/// <summary>
		/// Shows a cell captioned with the file name and a spinner at once, then imports the image.
		/// </summary>
		public void AddImage(string imagePath)
		{
			string imageName = Path.GetFileNameWithoutExtension(imagePath);
			var item = CreateCell(Path.GetFileNameWithoutExtension(imagePath));
			item.ActivityIndicatorActive = true;

			ImageTools.ImportImage(Configuration.MainStorage,
				new Uri(imagePath),
				(newOID, thumblnailId) =>
				{
					var existing = MediaLibraryElementsList.FirstOrDefault(element =>
								string.Equals(element.ElementId, newOID));
					// Another cell already carries the returned id, so this new cell is dropped
					// instead of showing the image twice.
					if (existing != null)
					{
						RemoveImage(item);
						return;
					}

					item.ElementId = newOID;
					// InitItem later reads this record by the same id to get the caption and the
					// thumbnail key.
					var metadata = new ImageMetadata
					{ Name = imageName, ThumbnailId = thumblnailId };
					Configuration.MainStorage.Put(metadata, newOID);

				},
				error =>
				{
					item.ActivityIndicatorActive = false;
					Alert.ShowErrorMessage(error);
					RemoveImage(item);

				}, true);
		}



		protected override MediaLibraryElement CreateCell(string caption)
		{
			var element = base.CreateCell(caption);

			// Every cell's delete action removes its own image.
			element.OnDeleteEvent = () => RemoveImage(element);

			return element;
		}

		public void Search(string searchText)
		{
			if (string.IsNullOrEmpty(searchText))
			{
				ShowAllElements();
				return;
			}

			foreach (var element in MediaLibraryElementsList)
				element.gameObject.SetActive(element.SearchName.Contains(searchText.ToLower()));
		}

		private void ShowAllElements()
		{
			foreach (var element in MediaLibraryElementsList) element.gameObject.SetActive(true);
		}

		/// <summary>
		/// One record is stored per image under its id. ThumbnailId is the key of the thumbnail
		/// texture in the same storage.
		/// </summary>
		[UsedImplicitly]
		public class ImageMetadata
		{
			public string Name;
			public string ThumbnailId;
		}
	}
}
