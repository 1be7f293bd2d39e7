/*
 * Declares data shared by the Pixabay client: an image hit with preview and webformat URLs and
 * sizes, event types for results and failures, and an API key holder.
 */
using TelneMex.Models.Video;
using TelneMex.Models.PixabayVideo;
using System.Collections.Generic;
using Svelto.Tasks;
using Svelto.Tasks.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace TelneMex.Pixabay
{
	public class PixabayData
	{
		public int Id;
		public int ImageHeight;
		public int ImageWidth;
		public int PreviewHeight;
		public string PreviewUrl;
		public int PreviewWidth;
		public int WebformatHeight;
		public string WebformatUrl;
		public int WebformatWidth;
	}

	/// <summary>
	/// UnityEvent&lt;T&gt; is generic, so these closed subclasses give each payload a concrete
	/// event type.
	/// </summary>
	public class PixabayResult : UnityEvent<List<PixabayData>> { }
	public class PixabayRequestsResult: UnityEvent<string> { }
	public class PixabayFailEvent : UnityEvent<string> { }
	public class PixabayVideoResult : UnityEvent<PixabayVideoResponse> { }

	public class PixabayKey
	{
		public string ApiKey = string.Empty;
	}
}
