/*
 * Drives a media library window that switches between a local image list, a web image list and a
 * web login panel, and picks which one to show from the stored AuthData. Toggles, buttons and
 * input fields call the public handlers, which route through SetWindowState to show one group at a
 * time. The Pixabay manager reports key tests, errors and search results through events that Start
 * subscribes to. Flags shared across handlers record whether a key test passed and whether preview
 * images are still loading. As a storage listener, the window enables the web toggle only while an
 * AuthData entry reports HasAgency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.Extensions;
using TelneMex.Internationalization;
using TelneMex.Models;
using TelneMex.Pixabay;
using TelneMex.LorviVik.Models;
using TelneMex.UI.Alerts;
using TelneMex.Utils.WindowManager;
using JetBrains.Annotations;
using SFB;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TelneMex.UI.MediaLibrary
{
	public class MediaLibraryWindow : MonoBehaviour, IContainerListener
	{
		private string _apiKey = string.Empty;
		/// <summary>
		/// True only while LoadPixabayPreviewImages runs, so a new search knows whether
		/// _loadPreviewImagesCoroutine must be stopped first.
		/// </summary>
		private bool _isCoroutineEnabled;
		private IEnumerator _loadPreviewImagesCoroutine;
		/// <summary>
		/// Set by a passed key test and cleared by a failed one; it decides whether web actions
		/// show the list or the login panel.
		/// </summary>
		private bool _isLoginSucceed;

		internal UnityAction CloseCallback;

		[SerializeField]
		[FormerlySerializedAs("apiKeyInputField")]
		private InputField _apiKeyInputField;

		[SerializeField]
		[FormerlySerializedAs("connectButton")]
		private Button _connectButton;

		[SerializeField]
		[FormerlySerializedAs("localImageListGroup")]
		private GameObject _localImageListGroup;

		[SerializeField]
		[FormerlySerializedAs("localLibraryToggle")]
		private Toggle _localLibraryToggle;

		[Header("Local Image Group")]
		[SerializeField]
		[FormerlySerializedAs("localSearchInputField")]
		private InputField _localSearchInputField;

		[Header("Web Login Group")]
		[SerializeField]
		[FormerlySerializedAs("loginSettingButton")]
		private Button _loginSettingButton;

		[SerializeField]
		[FormerlySerializedAs("mediaLibraryLocalImagesManager")]
		private MediaLibraryLocalImagesManager _mediaLibraryLocalImagesManager;

		[SerializeField]
		[FormerlySerializedAs("mediaLibraryWebImagesManager")]
		private MediaLibraryWebImagesManager _mediaLibraryWebImagesManager;

		[SerializeField]
		[FormerlySerializedAs("pixabayManager")]
		private PixabayManager _pixabayManager;

		[SerializeField]
		[FormerlySerializedAs("webImageListGroup")]
		private GameObject _webImageListGroup;

		[SerializeField]
		[FormerlySerializedAs("webLibraryToggle")]
		private Toggle _webLibraryToggle;

		[Header("Window Group")]
		[SerializeField]
		[FormerlySerializedAs("webLoginGroup")]
		private GameObject _webLoginGroup;

		[SerializeField]
		[FormerlySerializedAs("webSearchButton")]
		private Button _webSearchButton;

		[SerializeField]
		[FormerlySerializedAs("webSearhInputField")]
		private InputField _webSearhInputField;

		[Header("Web Image Groub")]
		[SerializeField]
		[FormerlySerializedAs("webSettingsButton")]
		private Button _webSettingsButton;

		void Start()
		{
			_pixabayManager.OnTestOk.AddListener(OnConnectSucces);
			_pixabayManager.OnTestFail.AddListener(OnConntectFail);
			_pixabayManager.OnApiError.AddListener(OnApiError);
			_pixabayManager.OnRequestTooLong.AddListener(OnRequestTooLong);
			_pixabayManager.OnSearchResult.AddListener(OnSearchResult);

			// Only the first stored AuthData entry is read; with none, or if it is null, the web
			// library stays unavailable.
			var uids = Configuration.MainStorage.Query<AuthData>().ToArray();
			var hasAgency = false;
			if (uids.Any())
			{
				var item = Configuration.MainStorage.Get<AuthData>(uids[0]);
				hasAgency = item != null && item.HasAgency;
			}

			if (!hasAgency)
			{
				_webLibraryToggle.isOn = false;
				// Setting isOn raises onValueChanged only when the value actually changes, so the
				// explicit Invoke makes the handlers run even if the toggle already held this
				// value.
				_webLibraryToggle.onValueChanged.Invoke(false);
				_webLibraryToggle.interactable = false;
				_localLibraryToggle.isOn = true;
				_localLibraryToggle.onValueChanged.Invoke(true);
			}
			else
			{
				_webLibraryToggle.isOn = true;
				_webLibraryToggle.onValueChanged.Invoke(true);
				_localLibraryToggle.isOn = false;
				_localLibraryToggle.onValueChanged.Invoke(false);

				// Kept disabled until a key test succeeds, since OnConnectSucces re-enables it.
				_loginSettingButton.interactable = false;
				if (string.IsNullOrEmpty(_pixabayManager.ApiKey))
				{
					// A missing key takes the failure path directly; the null message means no
					// alert is shown.
					OnConntectFail(null);
					return;
				}

				// The outcome arrives later through OnTestOk or OnTestFail, not as a return value.
				_pixabayManager.TestKey(_pixabayManager.ApiKey);
			}

			Configuration.MainStorage.SubscriberManager.Subscribe<AuthData>(this);
		}

		/// <summary>
		/// The off state is ignored because the other toggle's on handler sets the new view.
		/// </summary>
		public void OnWebLibraryToggle(bool state)
		{
			if (state)
			{
				if (_isLoginSucceed)
				{
					SetWindowState(MediaLibraryWindowState.WebList);
				}
				else if (!_webLoginGroup.activeInHierarchy)
				{
					SetWindowState(MediaLibraryWindowState.WebLogin);
				}
			}
		}

		[UsedImplicitly]
		public void OnLocalLibraryToggle(bool state)
		{
			if (state)
			{
				SetWindowState(MediaLibraryWindowState.LocalList);
			}
		}

		[UsedImplicitly]
		public void OnWebLibrarySettingsButtonClick()
		{
			// Switches between login and list: from a visible login panel after a passed test it
			// goes to the list; from anywhere else it opens login; a visible login panel without a
			// passed test stays as it is.
			if (_webLoginGroup.activeSelf && _isLoginSucceed)
			{
				SetWindowState(MediaLibraryWindowState.WebList);
			}
			else if (!_webLoginGroup.activeInHierarchy)
			{
				SetWindowState(MediaLibraryWindowState.WebLogin);
			}
		}

		private void HideAll()
		{
			// The typed key is cleared only when the login panel was actually showing.
			if (_webLoginGroup.activeInHierarchy)
			{
				_apiKeyInputField.text = string.Empty;
			}

			_webLoginGroup.SetActive(false);
			_webImageListGroup.SetActive(false);
			_localImageListGroup.SetActive(false);
		}

		/// <summary>
		/// Every state starts from HideAll, so exactly one group is active afterwards; the web
		/// states also reactivate their group's parent, which the LocalList case turns off.
		/// </summary>
		private void SetWindowState(MediaLibraryWindowState state)
		{
			HideAll();
			switch (state)
			{
				case MediaLibraryWindowState.WebLogin:
					_localImageListGroup.SetActive(false);
					_webLoginGroup.transform.parent.gameObject.SetActive(true);
					_webLoginGroup.SetActive(true);
					_apiKeyInputField.Select();
					break;
				case MediaLibraryWindowState.WebList:
					_localImageListGroup.SetActive(false);
					_webImageListGroup.transform.parent.gameObject.SetActive(true);
					_webImageListGroup.SetActive(true);
					_webSearhInputField.Select();
					break;
				case MediaLibraryWindowState.LocalList:
					_webImageListGroup.transform.parent.gameObject.SetActive(false);
					_localImageListGroup.SetActive(true);
					_localSearchInputField.Select();
					_mediaLibraryLocalImagesManager.Initialize();
					break;
				default:
					// Thrown for any enum value not handled above.
					throw new ArgumentOutOfRangeException(nameof(state), state, null);
			}
		}

		/// <summary>
		/// Restores the view for whichever toggle is on, then activates the window. For the web
		/// side it simulates the matching button click so the handlers wired in the scene decide
		/// the panel.
		/// </summary>
		public void ShowMediaLibrary()
		{
			if (_webLibraryToggle.isOn)
			{
				_webLoginGroup.SetActive(true);
				_webImageListGroup.SetActive(false);
				_localImageListGroup.SetActive(false);

				if (_isLoginSucceed)
				{
					_webSettingsButton.onClick.Invoke();
				}
				else
				{
					_loginSettingButton.onClick.Invoke();
				}
				_apiKeyInputField.text = string.Empty;
			}
			else if (_localLibraryToggle.isOn)
			{
				_webLoginGroup.SetActive(false);
				_webImageListGroup.SetActive(false);
				_localImageListGroup.SetActive(true);
				// The local list is re-initialized every time the window opens.
				_mediaLibraryLocalImagesManager.Initialize();
			}

			gameObject.SetActive(true);
		}

		public void HideMediaLibrary()
		{
			gameObject.SetActive(false);
			// Both image lists are emptied on hide, so reopening reloads them.
			_mediaLibraryLocalImagesManager.Clear();
			_mediaLibraryWebImagesManager.Clear();
		}

		public void CloseMediaLibrary()
		{
			if (CloseCallback == null)
			{
				return;
			}

			CloseCallback();
		}

		[UsedImplicitly]
		public void FinishInput()
		{
			// The key field is checked first, so when it is active, Enter connects instead of
			// searching.
			if (_apiKeyInputField.isActiveAndEnabled || _apiKeyInputField.isFocused)
			{
				_connectButton.onClick.Invoke();
			}
			else if (_webSearhInputField.isActiveAndEnabled || _webSearhInputField.isFocused)
			{
				_webSearchButton.onClick.Invoke();
			}
		}

		[UsedImplicitly]
		public void OnSearchWebList()
		{
			if (string.IsNullOrEmpty(_webSearhInputField.text))
			{
				Alert.ShowWarningMessage(Localization.Localize("Search field can't be empty"));
				return;
			}

			// Stops loading previews from the previous result before a new search replaces them.
			if (_isCoroutineEnabled)
			{
				StopCoroutine(_loadPreviewImagesCoroutine);
				_isCoroutineEnabled = false;
			}

			// Always asks for page 1 with the stored key; results return through OnSearchResult.
			_pixabayManager.SearchImages(_webSearhInputField.text, 1, _pixabayManager.ApiKey);
		}

		[UsedImplicitly]
		public void OnSearchLocalList(string searchText)
		{
			_mediaLibraryLocalImagesManager.Search(searchText);
		}

		[UsedImplicitly]
		public void OnAddImage()
		{
			// The last used folder persists in PlayerPrefs and defaults to the user's Documents
			// folder.
			var folderName = PlayerPrefs.GetString("MediaLibraryLastLoadedImagePath", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
			// Multiselect is off, so only paths[0] is used.
			var paths = StandaloneFileBrowser.OpenFilePanel("Select image", folderName, Constants.MediaLibraryFileTypeFilter, false);
			if (paths != null && paths.Length > 0 && !string.IsNullOrEmpty(paths[0]))
			{
				PlayerPrefs.SetString("MediaLibraryLastLoadedImagePath", Path.GetDirectoryName(paths[0]));
				_mediaLibraryLocalImagesManager.AddImage(paths[0]);
			}
		}

		public void OnConnect()
		{
			// Clears UI selection before the key test starts.
			EventSystem.current.SetSelectedGameObject(null);
			_pixabayManager.TestKey(_apiKeyInputField.text);
		}

		private void OnConnectSucces()
		{
			_isLoginSucceed = true;
			_loginSettingButton.interactable = true;
			// Clicking the login settings button lets its scene listeners move the view on after a
			// successful test.
			_loginSettingButton.onClick.Invoke();
		}
		
		private void OnConntectFail(string errorMessage)
		{
			if (!string.IsNullOrEmpty(errorMessage))
			{
				Alert.ShowErrorMessage(errorMessage);
			}
			_isLoginSucceed = false;
			_loginSettingButton.interactable = false;
			// Also called from Start with null, which skips the alert but still resets the login
			// state.
			_webSettingsButton.onClick.Invoke();
		}

		private static void OnApiError(string errorText)
		{
			Alert.ShowErrorMessage(errorText);
		}

		private static void OnRequestTooLong()
		{
			Alert.ShowWarningMessage(Localization.Localize("Search string can't contain more than 100 symbols"));
		}

		private void OnSearchResult(List<PixabayData> data)
		{
			// The enumerator is kept so OnSearchWebList can stop it.
			_loadPreviewImagesCoroutine = LoadPixabayPreviewImages(data);
			StartCoroutine(_loadPreviewImagesCoroutine);
		}

		private IEnumerator LoadPixabayPreviewImages(IEnumerable<PixabayData> dataList)
		{
			_isCoroutineEnabled = true;

			// The flag is cleared only after the manager's nested loading finishes.
			yield return _mediaLibraryWebImagesManager.LoadPixabayPreviewImages(dataList.ToArray());

			_isCoroutineEnabled = false;
		}

		[UsedImplicitly]
		public void OpenLink(string url)
		{
			Application.OpenURL(url);
		}

		#region IContainerListener implementation

		/// <summary>
		/// Added or modified AuthData sets web toggle availability from HasAgency; other value
		/// types are ignored.
		/// </summary>
		public void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
		{
			var item = value as AuthData;
			if (item == null)
			{
				return;
			}

			_webLibraryToggle.interactable = item.HasAgency;
		}

		public void ObjectWasModified<TKey, TValue>(object sender, TKey key, TValue value)
		{
			var item = value as AuthData;
			if (item == null)
			{
				return;
			}

			_webLibraryToggle.interactable = item.HasAgency;
		}

		/// <summary>
		/// Removal or an error on AuthData disables the web toggle; other types are ignored.
		/// </summary>
		public void ObjectWasRemoved<TKey>(object sender, TKey key, Type type)
		{
			if (type != typeof(AuthData))
			{
				return;
			}

			_webLibraryToggle.interactable = false;
		}

		public void ObjectDidError<TKey, TError>(object sender, TKey key, TError error, Type type)
		{
			if (type != typeof(AuthData))
			{
				return;
			}

			_webLibraryToggle.interactable = false;
		}
		#endregion
	}
}
