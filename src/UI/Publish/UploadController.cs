/*
 * Follows FileUploadStatus entries in main storage and shows a full-screen progress bar while any
 * are tracked. The bar starts with authorization text and switches to upload progress on the first
 * change. Storage errors become alerts, with formatting chosen by the type of the reporting
 * sender. Cancelling broadcasts an UploadCancelingException to every storage subscriber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using TelneMex.Core.Data;
using TelneMex.Models;
using TelneMex.UI.Alerts;
using TelneMex.UI.FullScreenProgressbar;
using TelneMex.Utils;
using TelneMex.Utils.JsonApi;
using TelneMex.Utils.UI;
using TelneMex.Vimeo;
using TelneMex.Vimeo.Models;
using TelneMex.Wistia;
using JetBrains.Annotations;
using MiniJSON;
using UnityEngine;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;
using Exception = System.Exception;
using FileUploader = TelneMex.Vimeo.FileUploader;

namespace TelneMex.UI.Publish
{
	public class UploadController : MonoBehaviour, IContainerListener
	{
		/// <summary>
		/// Tracked uploads keyed by storage key; an empty list means the loader is hidden.
		/// </summary>
		private readonly List<KeyValuePair<string, FileUploadStatus>> _list = new List<KeyValuePair<string, FileUploadStatus>>();

		[SerializeField]
		[FormerlySerializedAs("loader")]
		private FullScreenProgressbarController _loader;
		private bool _isLoadersTextInit;

		public void ObjectDidError<TKey, TError>([UsedImplicitly] object sender, TKey key, TError error, Type type)
		{
			if (error == null)
			{
				return;
			}

			if (type != typeof(FileUploadStatus))
			{
				return;
			}

			// The fallback text when no sender branch below refines the message.
			string errorMessage = error.ToString();

			if (sender is WistiaController)
			{
				ShowAlert(errorMessage);
			}
			else if (sender is Wistia.FileUploader)
			{
				if (error is WebException)
				{
					WebException exception = error as WebException;
					// A response with a body is read for a structured error; a 401 is reported
					// without reading the body.
					if (exception.Response != null && exception.Response.ContentLength > 0)
					{
						var response = exception.Response as HttpWebResponse;
						if (response.StatusCode == HttpStatusCode.Unauthorized)
						{
							ShowAlert("Authorization error");
							Debug.LogException(exception);
							return;
						}

						var stream = response.GetResponseStream();
						using (var reader = new System.IO.StreamReader(stream))
						{
							var errorJson = reader.ReadToEnd();
							// The body is parsed as a JSON object into UploadErrorResponse, and
							// its Error text becomes the alert.
							var deserializedJson = (IDictionary<string, object>)Json.Deserialize(errorJson);
							var errData = new Wistia.Models.UploadErrorResponse();
							JsonApi.ParseAttributes(deserializedJson, errData, typeof(Wistia.Models.UploadErrorResponse));
							Debug.LogErrorFormat("{0}: {1}", response.StatusCode, errData.Error);
							ShowAlert(errData.Error);
						}
					}
					else
					{
						ShowAlert(exception.Message);
					}
				}
				else if (error is Exception && !(error is UploadCancelingException))
				{
					Exception ex = error as Exception;
					ShowAlert(ex.Message);
				}
			}
			else if (sender is FileUploader)
			{
				Exception ex = error as Exception;
				if (ex == null)
				{
					return;
				}
				ShowAlert(ex.Message);
			}
			else if (sender is VimeoContainer)
			{
				if (error is ErrorResponse)
				{
					ErrorResponse errorResponse = error as ErrorResponse;
					errorMessage = errorResponse.Error;

					// Code, developer message and any help link go to the log; the user sees only
					// Error.
					Debug.Log(string.Format("Vimeo error {0}: {1}" + (!string.IsNullOrEmpty(errorResponse.Link) ? " (" + errorResponse.Link + ")" : string.Empty), errorResponse.ErrorCode, errorResponse.DeveloperMessage));
				}
				else if (error is UploadCancelingException)
				{
					return;
				}
				else
				{
					Exception ex = error as Exception;
					errorMessage = ex != null ? ex.Message : error.ToString();
				}
				ShowAlert(errorMessage);
			}
		}

		/// <summary>
		/// The alert's button runs OnCancel, so dismissing an upload error cancels the uploads.
		/// Display goes through TaskUtil.RunSafeInMainThread rather than being called directly.
		/// </summary>
		private void ShowAlert([NotNull]string message)
		{
			var alert = Alert.Build(AlertType.Simple)
				.SetTitle("Uploading Error")
				.SetText(message)
				.SetFirstButtonCallback(OnCancel);
			TaskUtil.RunSafeInMainThread(alert.Display);
		}

		public void ObjectWasAdded<TKey, TValue>([UsedImplicitly] object sender, TKey key, TValue value)
		{
			// Only string keys are tracked; PublishPanel stores GUID strings.
			var stringKey = key as string;
			if (stringKey == null)
			{
				return;
			}

			var typedValue = value as FileUploadStatus;
			// The loader opens with the first tracked upload, and its cancel calls OnCancel.
			if (_list.Count == 0)
			{
				_loader.Show(true, OnCancel);
				_loader.SetTitle("Authorization");
				_loader.SetStatus("Authorization...");
			}

			_list.Add(new KeyValuePair<string, FileUploadStatus>(stringKey, typedValue));
		}

		public void ObjectWasModified<TKey, TValue>([UsedImplicitly] object sender, TKey key, TValue value)
		{
			var stringKey = key as string;
			if (stringKey == null)
			{
				return;
			}

			var typedValue = value as FileUploadStatus;
			// The key must have been added earlier, because First throws when nothing matches. The
			// entry is replaced and moved to the end of the list.
			var oldValue = _list.First(item => string.Equals(item.Key, stringKey));
			_list.Remove(oldValue);
			_list.Add(new KeyValuePair<string, FileUploadStatus>(stringKey, typedValue));

			// The first change after the loader opens switches its text from authorization to
			// uploading.
			if (!_isLoadersTextInit)
			{
				_isLoadersTextInit = true;
				_loader.SetTitle("Upload video");
				_loader.SetStatus("Uploading...");
			}
			// Shows the uploaded and total sizes as human-readable text joined by " / ".
			_loader.SetProgress(new TextProgress(typedValue.UploadedBytes.HumanReadableFileSize() + " / " + typedValue.TotalBytes.HumanReadableFileSize()));
		}

		public void ObjectWasRemoved<TKey>([UsedImplicitly]object sender, TKey key, Type type)
		{
			var stringKey = key as string;
			if (stringKey == null)
			{
				return;
			}

			_list.RemoveAll(x => string.Equals(x.Key, stringKey));
			if (_list.Count != 0)
			{
				return;
			}

			// Resetting the flag makes the next batch start with the authorization text again.
			_loader.Show(false, null);
			_isLoadersTextInit = false;
		}

		private static OAuth2.AuthorizationClient[] _clients;

		private void Awake()
		{
			// Static, so the clients are created once and shared by every instance.
			_clients = _clients ?? new OAuth2.AuthorizationClient[] { new VimeoContainer(), new WistiaController() };
			var storage = Configuration.MainStorage;
			storage.SubscriberManager.Subscribe<FileUploadStatus>(this);
		}

		private void OnDestroy()
		{
			var storage = Configuration.MainStorage;
			// Mirrors Awake so a destroyed controller gets no further storage callbacks.
			storage.SubscriberManager.Unsubcribe<FileUploadStatus>(this);
		}

		private void OnCancel()
		{
			var storage = Configuration.MainStorage;
			// The key is null and the sender is this controller, which matches none of the sender
			// branches in ObjectDidError, so this broadcast shows no alert here.
			storage.SubscriberManager.ObjectDidError<string, UploadCancelingException>(this, null, new UploadCancelingException(), typeof(FileUploadStatus));
		}
	}
}
