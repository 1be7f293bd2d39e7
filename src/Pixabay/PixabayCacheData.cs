/*
 * Defines the serializable shape of a Pixabay response cache. Each entry keeps its key, raw
 * response text and validTo value. The wrapper flattens a dictionary into an array because
 * JsonUtility cannot serialize dictionaries.
 */
using TelneMex.Models.Video;
using TelneMex.Models.PixabayVideo;
using System;
using System.Collections.Generic;
using Svelto.Tasks;
using Svelto.Tasks.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace TelneMex.Pixabay
{
	[Serializable]
	public class PixabayCacheData
	{
		public string cacheKey;
		public string response;
		public long validTo;

		public PixabayCacheData()
		{
			cacheKey = string.Empty;
			response = string.Empty;
			validTo = 0;
		}
	}

	[Serializable]
	public class PixabayCacheWrapper
	{
		public PixabayCacheData[] cache;

		public PixabayCacheWrapper(Dictionary<string, PixabayCacheData> dict)
		{
			// A null dictionary yields an empty array rather than null.
			cache = new PixabayCacheData[dict != null ? dict.Count : 0];
			int index = 0;
			if (dict != null)
				foreach (var item in dict)
				{
					cache[index++] = item.Value;
				}
		}

		public string toJson()
		{
			return JsonUtility.ToJson(this);
		}
	}
}
