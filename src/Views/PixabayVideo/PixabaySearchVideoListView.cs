/*
 * Shows Pixabay video search results as a list of cells and turns a chosen video file into either
 * an import or a saved file. Searches go through the shared PixabayManager, whose
 * OnSearchVideoResult event feeds SetVideoList. That method compares the hits with the current
 * cells by id, destroying cells that no longer match and creating cells for new ids. Each new cell
 * loads its thumbnail in the background, from the PixabayStorage cache or over the network. A
 * picked file size comes back through RequestActionDialog, and Import ends by handing a temporary
 * file path to the command given to SetCommand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using TelneMex.Core.Data;
using TelneMex.Models.PixabayVideo;
using TelneMex.Pixabay;
using TelneMex.UI.Alerts;
using TelneMex.Utils;
using TelneMex.Utils.UI;
using TelneMex.UI.FullScreenProgressbar;
using JetBrains.Annotations;
using SFB;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TelneMex.Views.PixabayVideo
{
	public class PixabaySearchVideoListView : MonoBehaviour, IWindowHidden, ICommandReceiver, IControlledByPixabayView, IPixabaySearchVideoResultProcessor
	{
		/// <summary>
		/// Cells currently shown, in creation order; every add and remove of a cell goes through
		/// this list, so the visibility check and the result comparison see the same set.
		/// </summary>
		private readonly List<IPixabayVideoCellView> _cellList = new List<IPixabayVideoCellView>();
		
		[SerializeField]
		private GameObject _cellTemplate;
		
		/// <summary>
		/// Set by SetCommand; receives the local temp file path once an Import download has
		/// finished.
		/// </summary>
		private ReactiveCommand<string> _command;
		
		[SerializeField]
		private Transform _content;

		[SerializeField]
		private GameObject _progressWindow;

		[SerializeField]
		private GameObject _filterView;

		[SerializeField]
		private GameObject _loginView;

		private PixabayManager _pixabayManager;

		/// <summary>
		/// Filter sent with every search; it is replaced as a whole only when the filter view fires
		/// the command created in OpenFilter.
		/// </summary>
		private PixabaySearchVideoFilter _filterData = new PixabaySearchVideoFilter
		                                               {
			                                               Language = "en",
			                                               TypeOfVideo = "all",
			                                               Category = string.Empty,
			                                               MinimalHeight = 0,
			                                               MinimalWidth = 0,
			                                               EditorsChoice = false,
			                                               SafeSearch = false,
			                                               SortOrder = "popular"
		                                               };

		[SerializeField]
		private Text _placeholder;

		[SerializeField]
		private InputField _queryField;

		[SerializeField]
		private ScrollRect _scrollZone;

		[SerializeField]
		private Button _searchButton;

		public void SetCommand<T>(ReactiveCommand<T> command)
		{
			// The `as` cast yields null when T is not string, so a command of any other type
			// leaves nothing to notify after an Import.
			_command = command as ReactiveCommand<string>;
		}

		public void SetManager(PixabayManager manager)
		{
			_pixabayManager = manager;
		}

		public void Clear()
		{
			foreach (var cell in _cellList)
			{
				// Destroy takes effect at the end of the frame, so the objects disappear after the
				// list has already been emptied.
				Destroy(((MonoBehaviour)cell).gameObject);
			}
			_placeholder.gameObject.SetActive(true);
			_cellList.Clear();
		}

		private void Awake()
		{
			// Every scroll movement re-evaluates which cells are on screen.
			_scrollZone.onValueChanged.AddListener(CheckElementsVisibility);
		}

		private void OnEnable()
		{
			// _pixabayManager must be set through SetManager before this component is enabled,
			// otherwise these subscriptions dereference null.
			_pixabayManager.OnSearchVideoResult.AddListener(SetVideoList);
			_pixabayManager.OnApiError.AddListener(OnError);
		}

		private void OnDisable()
		{
			// Unsubscribing here keeps a hidden list from reacting to results or errors.
			_pixabayManager.OnSearchVideoResult.RemoveListener(SetVideoList);
			_pixabayManager.OnApiError.RemoveListener(OnError);
		}

		private static void OnError(string message)
		{
			Alert.ShowWarningMessage(message);
			Debug.LogError(message);
		}

		[UsedImplicitly]
		public void Search()
		{
			// Always requests page 1 with the current filter; results arrive later through
			// OnSearchVideoResult, not as a return value.
			_pixabayManager.SearchVideos(_queryField.text, 1, _filterData);
		}

		[UsedImplicitly]
		public void OpenFilter()
		{
			// Hides this list, or the filter view if it is already open, before the filter view is
			// shown.
			HideWindow();
			var command = new ReactiveCommand<PixabaySearchVideoFilter>();
			// When the filter view confirms, the new filter is stored and the list is shown again;
			// the search is not rerun.
			command.Subscribe(filter =>
			                  {
				                  _filterData = filter;
				                  ShowWindow();
			                  });
			_filterView.GetComponent<ICommandReceiver>().SetCommand(command);
			// The filter view is given the Clone result rather than _filterData itself;
			// _filterData changes only through the command above.
			var dataForFilter = (PixabaySearchVideoFilter)_filterData.Clone();
			_filterView.GetComponent<IWindowHidden>().ShowWindow();
			_filterView.GetComponent<IPixabayVideoFilterProcessor>().SetData(dataForFilter);
		}

		[UsedImplicitly]
		public void OpenLoginView()
		{
			HideWindow();
			_loginView.GetComponent<IWindowHidden>().ShowWindow();
		}

		private void SetVideoList(PixabayVideoResponse result)
		{
			// StartCoroutine runs the body up to its first yield immediately, so the cell list is
			// already updated when this returns.
			var coroutine = LoadPixabayPreviewImages(result.HitValues);
			StartCoroutine(coroutine);
		}

		[UsedImplicitly]
		public void OpenLoginLink()
		{
			Application.OpenURL("https://pixabay.com/accounts/login/");
		}

		public void ShowWindow()
		{
			gameObject.SetActive(true);
		}

		public void HideWindow()
		{
			// If the filter view is open, it is closed instead of this list, and the list's own
			// active state is left unchanged.
			if (_filterView.activeSelf)
			{
				_filterView.GetComponent<IWindowHidden>().HideWindow();
			} else if (gameObject.activeInHierarchy)
			{
				gameObject.SetActive(false);
			}
		}

		private IPixabayVideoCellView CreateCell(int videoId)
		{
			var cell = Instantiate(_cellTemplate);
			cell.transform.SetParent(_content, false);
			cell.name = videoId.ToString();
			cell.SetActive(true);
			var component = cell.GetComponent<IPixabayVideoCellView>();
			_cellList.Add(component);
			component.SetScrollRect(_scrollZone);
			// The placeholder is hidden as soon as one cell exists.
			_placeholder.gameObject.SetActive(false);
			return component;
		}

		private IEnumerator LoadPixabayPreviewImages(IEnumerable<PixabayVideoResponse.PixabayVideoHit> dataList)
		{
			// Materialized once so that both passes read the same hits, even if the source
			// sequence is lazy.
			var pixabayVideoHits = dataList.ToList();
			// Removal runs before adding, so the Any checks in AddLuckingItems compare only
			// against cells that remain.
			RemoveRedundantItems(pixabayVideoHits);
			AddLuckingItems(pixabayVideoHits);
			yield return null;
		}

		private void RemoveRedundantItems(IEnumerable<PixabayVideoResponse.PixabayVideoHit> dataList)
		{
			// Cells to drop are gathered first because removing from _cellList while iterating
			// over it throws InvalidOperationException.
			var redundantItems = new List<IPixabayVideoCellView>();
			var pixabayVideoHits = dataList.ToList();
			foreach (var cell in _cellList)
			{
				var isContains = pixabayVideoHits.Any(data => data.Id == cell.PixabayData.Id);
				if (isContains)
				{
					continue;
				}
				redundantItems.Add(cell);
			}
			
			foreach (var item in redundantItems)
			{
				var monobeh = (MonoBehaviour)item;
				// Stops the cell's own coroutines before its GameObject is destroyed.
				monobeh.StopAllCoroutines();
				Destroy(monobeh.gameObject);
				_cellList.Remove(item);
			}
		}

		private void AddLuckingItems(IEnumerable<PixabayVideoResponse.PixabayVideoHit> dataList)
		{
			foreach (var data in dataList)
			{
				// Example: with cells for ids 5 and 7 and hits 7, 9, 9, id 7 is skipped and 9 gets
				// a cell. The second 9 is then skipped because the first one is already in
				// _cellList.
				var dataId = data.Id;
				var isContains = _cellList.Any(element => element.PixabayData.Id == dataId);
				if (isContains)
				{
					continue;
				}
				var cell = CreateCell(dataId);
				// Setting PixabayData builds the cell's size menu and supplies the id that
				// ThumbnailId and later Any checks read.
				cell.SetOptionSelectAction(RequestActionDialog);
				cell.PixabayData = data;
				((MonoBehaviour)cell).transform.SortByName();
				// Thumbnail loading starts off the main thread, and Init marshals its texture
				// updates back on its own.
				TaskUtil.RunSafeInBackground(() => Init(cell));
			}
		}

		private void DownloadVideoNative(string url, string savePath, [CanBeNull] Action callback)
		{
			// Shows the full-screen progress bar for the whole download, made translucent when the
			// component supports ITranslucent.
			IFullScreenProgressbar progress = _progressWindow.GetComponent<IFullScreenProgressbar>();
			var progressTranslucentElement = progress as ITranslucent;
			progress.Show(true, null);
			if (progressTranslucentElement != null)
			{
				progressTranslucentElement.SetTranslucent(true);
			}
			// ObserveOnMainThread lets the progress bar and the callback touch Unity objects, and
			// Take(1) ends after the single result. The bar is hidden on failure too, but the
			// callback runs only when the file was written.
			DownloadVideoAsync(url, savePath).ObserveOnMainThread()
			                                 .Take(1)
			                                 .Subscribe(isDownloaded =>
			                                            {
				                                            progress.Show(false, null);
				                                            if (isDownloaded && callback != null)
				                                            {
					                                            callback();
				                                            }
			                                            });
		}

		private static bool DownloadUrl(string stringUrl, string filePath)
		{
			// Called on a worker thread by DownloadVideoAsync; it checks every 10 ms until the
			// request finishes, blocking that thread meanwhile.
			var www = new WWW(stringUrl);
			while (!www.isDone)
			{
				System.Threading.Thread.Sleep(10);
			}
			// On any request error nothing is written and false is returned.
			if (!string.IsNullOrEmpty(www.error))
			{
				return false;
			}
			File.WriteAllBytes(filePath, www.bytes);
			return true;
		}

		private static IObservable<bool> DownloadVideoAsync(string url, string savePath)
		{
			// Observable.Start runs the download off the main thread and emits its bool once, so
			// the failure alert has to be marshalled back to the main thread.
			return Observable.Start(() =>
			                        {
				                        if (!DownloadUrl(url, savePath))
				                        {
					                        TaskUtil.RunSafeInMainThread(() => { Alert.ShowWarningMessage("Failed to download video"); });
					                        return false;
				                        }
				                        return true;
			                        });
		}

		private void RequestActionDialog(string url)
		{
			// Appends a download query parameter to the chosen file URL; both the Import and Save
			// As buttons download from this string.
			var download = url + "&download=1";
			Debug.Log(download);
			Alert.Build(AlertType.YesNoCancel)
					.SetTitle("Choose action")
					.SetText("Would you like to import the video or save it to your drive?")
					.SetFirstButtonText("Import")
					.SetFirstButtonCallback(() =>
					                        {
						                        var uri = new Uri(download);
						                        string tempPath = Path.GetTempPath();
						                        // Uri.Segments excludes the query, so the last path
						                        // segment becomes the file name inside the temp
						                        // folder; File.WriteAllBytes overwrites an existing
						                        // file of that name.
						                        var temporaryFile = Path.Combine(tempPath, uri.Segments[uri.Segments.Length - 1]);
						                        // Only a successful download reaches the command,
						                        // which receives the temp path.
						                        DownloadVideoNative(download, temporaryFile, () => { _command.Execute(temporaryFile); });
					                        })
					.SetSecondButtonText("Save As…")
					.SetSecondButtonCallback(() =>
					                         {
						                         var saveTo = StandaloneFileBrowser.SaveFilePanel("Save As…",
						                                                                          Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), string.Empty,
						                                                                          Constants.VideoFileMP4);
						                         // An empty path means the save dialog was cancelled,
						                         // so nothing is downloaded.
						                         if (string.IsNullOrEmpty(saveTo))
						                         {
							                         return;
						                         }
						                         // Saving needs no follow-up, so no callback is
						                         // passed.
						                         DownloadVideoNative(download, saveTo, null);
					                         })
					.SetThirdButtonText("Cancel")
					.Display();
		}

		private void CheckElementsVisibility(Vector2 scrollOffset)
		{
			var scrollRect = _scrollZone.GetComponent<RectTransform>();
			foreach (var element in _cellList)
			{
				// GetWorldCorners fills the array in the order bottom-left, top-left, top-right,
				// bottom-right.
				var fourCornersArray = new Vector3[4];
				element.LocalTransform.GetWorldCorners(fourCornersArray);
				var isVisible = false;
				for (var index = 0; index < 2; index++)
				{
					// index * 2 picks corners 0 and 2, the bottom-left and the top-right. The cell
					// counts as visible if either of these two diagonal corners lies inside the
					// scroll area.
					var position = fourCornersArray[index * 2];
					// A null camera maps world positions straight to screen positions, as for a
					// Screen Space - Overlay canvas.
					var screenPoint = RectTransformUtility.WorldToScreenPoint(null, position);
					if (!RectTransformUtility.RectangleContainsScreenPoint(scrollRect, screenPoint))
					{
						continue;
					}
					isVisible = true;
					break;
				}
				element.IsVisible = isVisible;
			}
		}

		private void Init([NotNull] IPixabayVideoCellView cell)
		{
			var container = Configuration.PixabayStorage;
			// Init runs on a background thread, and its callbacks may arrive after the cell is
			// destroyed; the WeakReference lets them check this without holding a strong reference
			// to the cell.
			var weakCell = new WeakReference(cell);
			// Cache hit: the stored texture is applied on the main thread, with no network
			// request.
			if (container.Contains<Texture2D>(cell.ThumbnailId))
			{
				var weakTexture = new WeakReference(container.Get<Texture2D>(cell.ThumbnailId));
				TaskUtil.RunSafeInMainThread(() =>
				                             {
					                             var monobeh = weakCell.Target as MonoBehaviour;
					                             // Unity's overloaded == reports destroyed objects as
					                             // null; inactive cells are skipped too and keep
					                             // their activity indicator.
					                             if (monobeh == null || monobeh.gameObject == null || monobeh.gameObject.activeSelf == false)
					                             {
						                             return;
					                             }
					                             var target = monobeh as IPixabayVideoCellView;
					                             target.Texture = weakTexture.Target as Texture2D;
					                             target.ActivityIndicatorActive = false;
				                             });
			}
			else
			{
				// Cache miss: the preview image is fetched from PreviewUrl.
				FileLoader.LoadFile(new Uri(cell.PreviewUrl), www =>
				                                             {
					                                             var monobeh = weakCell.Target as MonoBehaviour;
					                                             if (monobeh == null || monobeh.gameObject == null || monobeh.gameObject.activeSelf == false)
					                                             {
						                                             return;
					                                             }
					                                             var target = monobeh as IPixabayVideoCellView;
					                                             var texture = www.texture;
					                                             var id = target.ThumbnailId;
					                                             // The texture is stored in PixabayStorage under the
					                                             // cell's ThumbnailId, so later searches that show
					                                             // the same video take the cache branch above.
					                                             TaskUtil.RunSafeInBackground(() => Configuration.PixabayStorage.Put(texture, id));
					                                             target.Texture = texture;
					                                             target.ActivityIndicatorActive = false;
				                                             }, message =>
					                                                {
					                                                // On a failed load the whole cell is removed instead
					                                                // of being left without an image.
					                                                var target = weakCell.Target as IPixabayVideoCellView;
					                                                if (target == null || (target as MonoBehaviour) == null)
					                                                {
						                                                return;
					                                                }
					                                                target.ActivityIndicatorActive = false;
					                                                RemoveImage(target);
				                                                });
			}
		}

		private void RemoveImage(IPixabayVideoCellView cell)
		{
			_cellList.Remove(cell);
			var monobeh = cell as MonoBehaviour;
			Destroy(monobeh.gameObject);
			// The placeholder returns once the last cell is gone.
			if (_cellList.Count == 0)
			{
				_placeholder.gameObject.SetActive(true);
			}
		}
	}
}
