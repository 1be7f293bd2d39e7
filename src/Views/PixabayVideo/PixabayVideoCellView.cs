/*
 * Displays one video search hit as a cell with a thumbnail, an activity indicator and a hover menu
 * of available file sizes. Setting PixabayData rebuilds the menu from the hit's usable files.
 * Choosing an entry sends that file's URL to the callback given by SetOptionSelectAction. The list
 * view drives the cell's visibility, thumbnail texture and indicator.
 */
using System;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.Utils;
using TelneMex.Models.PixabayVideo;
using TelneMex.UI.Alerts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TelneMex.Views.PixabayVideo
{
	public class PixabayVideoCellView : MonoBehaviour, IPixabayVideoCellView, IPointerEnterHandler, IPointerExitHandler, IScrollHandler
	{
		private const string _THUMBNAIL_URL_FORMAT = "https://i.vimeocdn.com/video/{0}_{1}.jpg";
		/// <summary>
		/// ThumbnailId fills this pattern with the hit id; the result is the key for cached
		/// thumbnails in PixabayStorage.
		/// </summary>
		private const string _THUMBNAIL_ID_FORMAT = "thumb-video-{0}";
		private const string _THUMBNAIL_SIZE = "200x150";
		private bool _activityIndicatorIsActive = true;

		[SerializeField]
		private GameObject _actionPanel;

		[SerializeField]
		private GameObject _activityIndicator;

		[SerializeField]
		private RawImage _libraryElementImage;

		[SerializeField]
		private RectTransform _localTransform;

		private readonly OptionClickEvent _onOptionClick = new OptionClickEvent();

		private PixabayVideoResponse.PixabayVideoHit _pixabayData;
		private bool _isVisible = true;
		private ScrollRect _scroll;
		private PixabayVideoResponse.PixabayVideoHit.PixabayVideoItem[] _videoList;

		public bool IsVisible
		{
			set
			{
				_isVisible = value;
				// Off-screen cells hide their image container. The indicator is active only when
				// both _activityIndicatorIsActive and _isVisible are true, whichever of the two
				// setters runs last.
				_libraryElementImage.transform.parent.gameObject.SetActive(value);
				_activityIndicator.SetActive(_activityIndicatorIsActive && value);
			}
		}

		public RectTransform LocalTransform => _localTransform;

		public PixabayVideoResponse.PixabayVideoHit PixabayData
		{
			get { return _pixabayData; }
			set
			{
				_pixabayData = value;
				InitContextMenu();
			}
		}

		public string ThumbnailId => string.Format(_THUMBNAIL_ID_FORMAT, PixabayData.Id);

		public Texture2D Texture
		{
			set { _libraryElementImage.texture = value; }
		}

		public string PreviewUrl => string.Format(_THUMBNAIL_URL_FORMAT, PixabayData.PictureId, _THUMBNAIL_SIZE);

		public void SetScrollRect(ScrollRect scrollRect)
		{
			_scroll = scrollRect;
		}

		public void SetOptionSelectAction(Action<string> callback)
		{
			_onOptionClick.RemoveAllListeners();
			_onOptionClick.AddListener(callback.Invoke);
		}

		public bool ActivityIndicatorActive
		{
			set
			{
				_activityIndicatorIsActive = value;
				_activityIndicator.SetActive(_isVisible && value);
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			// Hovering over the activity indicator does not open the menu.
			if (!eventData.pointerCurrentRaycast.gameObject.Equals(_activityIndicator))
			{
				_actionPanel.SetActive(true);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			_actionPanel.SetActive(false);
		}

		public void OnScroll(PointerEventData eventData)
		{
			// Because the cell implements IScrollHandler, scroll events stop here; passing them on
			// to the ScrollRect keeps wheel scrolling working over cells.
			_scroll.OnScroll(eventData);
		}

		private void InitContextMenu()
		{
			// Only files with a URL and a positive size become menu entries. Example: a file 1280
			// wide and 720 high is labelled 1280x720, and picking entry 0 sends _videoList[0].Url.
			_videoList = _pixabayData.VideoValues
			                         .Where(item => !string.IsNullOrEmpty(item.Value.Url) && item.Value.Size > 0)
			                         .Select(item => item.Value)
			                         .ToArray();
			_actionPanel.GetComponent<IPixabayVideoCellContext>().Set(_videoList.Select(item => $"{item.Width}x{item.Height}"),
			                                                          index => _onOptionClick.Invoke(_videoList[index].Url));
		}

		private class OptionClickEvent : UnityEvent<string>{}
	}
}
