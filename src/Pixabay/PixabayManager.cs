/*
 * Runs Pixabay image and video searches and validates API keys, reporting results and errors
 * through the public UnityEvent fields. Each search escapes the query and builds a sorted query
 * string whose hash is the cache key. A cached response younger than 24 hours is parsed at once,
 * without a request. Otherwise a coroutine downloads the response, adds it to the cache and parses
 * it. The cache is a dictionary shared by both search kinds; it is loaded from PlayerPrefs in
 * Start and saved back whole after each add or removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelneMex.Core.Data;
using TelneMex.Models.PixabayVideo;
using TelneMex.Utils;
using TelneMex.Utils.JsonApi;
using JetBrains.Annotations;
using MiniJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

// https://pixabay.com/ru/service/about/api/

namespace TelneMex.Pixabay
{
    public class PixabayManager : MonoBehaviour
    {
        /// <summary>
        /// Receives a short message: "Bad response", the request's error text, or a parse
        /// exception's message for video searches.
        /// </summary>
        [HideInInspector] public PixabayRequestsResult OnApiError = new PixabayRequestsResult();

        /// <summary>
        /// Receives the response's totalHits as a string, or an empty string when the field is
        /// absent; image searches only.
        /// </summary>
        [HideInInspector] public PixabayRequestsResult OnMaxResultsCount = new PixabayRequestsResult();

        /// <summary>
        /// Fired instead of searching when the escaped query is longer than the limit; no request
        /// is made and no cache entry is touched.
        /// </summary>
        [HideInInspector] public UnityEvent OnRequestTooLong = new UnityEvent();

        public PixabayResult OnSearchResult = new PixabayResult();

        public PixabayVideoResult OnSearchVideoResult = new PixabayVideoResult();

        /// <summary>
        /// Receives the server's response body, or the error text when the body is empty.
        /// </summary>
        [HideInInspector] public PixabayFailEvent OnTestFail = new PixabayFailEvent();

        [HideInInspector] public UnityEvent OnTestOk = new UnityEvent();

        /// <summary>
        /// Loaded lazily by the ApiKey getter and kept for later calls; the setter persists it.
        /// </summary>
        private PixabayKey _apiKey;
        private const string _API_URL = "https://pixabay.com/api/?";
        private const string _API_VIDEO_URL = "https://pixabay.com/api/videos/?";
        private const string _CACHE_KEY = "FVSL_PIXABAY_CACHE";
        /// <summary>
        /// Seconds, because it is added to a Unix timestamp to form each cache entry's expiry.
        /// </summary>
        private const int _VALID_PERIOD = 60 * 60 * 24; // 24 hours
        /// <summary>
        /// Checked against the escaped length, not the typed length: a letter that takes two UTF-8
        /// bytes becomes six characters, so 17 such letters (102) already exceed it.
        /// </summary>
        private const int _QUERY_LENGTH_LIMIT = 100;
        /// <summary>
        /// Sent as per_page by both image and video searches; the key test sends its own value.
        /// </summary>
        private readonly int _itemsPerPage = 200;
        /// <summary>
        /// Keyed by a hash of the full request URL, so any change to a parameter such as page gives
        /// a separate entry. Replaced in Start with the saved copy.
        /// </summary>
        private Dictionary<string, PixabayCacheData> _cache = new Dictionary<string, PixabayCacheData>();

        public const string API_KEY_LINK = "https://pixabay.com/api/docs/#api_key";
        public const string LOGIN_LINK = "https://pixabay.com/accounts/login/";

        [NotNull]
        public string ApiKey
        {
            // Reads storage only while no key object is held; if the read throws, an empty key
            // object is used and no further read is tried.
            get
            {
                try
                {
                    if (_apiKey == null)
                        // ReSharper disable once AssignNullToNotNullAttribute
                        _apiKey = Configuration.MainStorage.Get<string, PixabayKey>(null);
                }
                catch
                {
                    _apiKey = new PixabayKey();
                }

                return _apiKey.ApiKey;
            }
            // Creates the key object if none is held yet and writes the whole object to storage on
            // every assignment, even an empty string.
            set
            {
                if (_apiKey == null)
                    _apiKey = new PixabayKey();

                _apiKey.ApiKey = value;

                Configuration.MainStorage.Put(_apiKey);
            }
        }

        /// <summary>
        /// An empty key fails at once, before the method returns; any other key is checked by a
        /// request, and its result arrives later through OnTestOk or OnTestFail.
        /// </summary>
        public void TestKey([NotNull] string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                OnTestFail.Invoke("ApiKey is incorrect");
            }
            else
            {
                StartCoroutine(DoTestKey(key));
            }
        }

        /// <summary>
        /// Uses the key passed in, not the stored ApiKey. Results arrive through OnSearchResult and
        /// OnMaxResultsCount, at once on a cache hit or after the download.
        /// </summary>
        public void SearchImages(string query, int page, string apiKey)
        {
            var queryEscaped = UnityWebRequest.EscapeURL(query);
            if (queryEscaped.Length > _QUERY_LENGTH_LIMIT)
            {
                OnRequestTooLong.Invoke();
                return;
            }

            // https://pixabay.com/api/?key=YOUR_API_KEY&q=yellow+flowers&image_type=photo
            var dictionary = new Dictionary<string, string>
            {
                {"key", apiKey},
                {"page", string.Empty + page},
                {"per_page", string.Empty + _itemsPerPage},
                {"min_width", "640"},
                {"min_height", "640"},
                {"q", queryEscaped}
            };
            // Sorting the pairs means the same parameters always give the same URL, so the hash
            // below finds the entry saved by an earlier request.
            var fullUrl = _API_URL + PrepareRequest(dictionary);

            // A fresh entry is parsed at once, so its events fire before this method returns. An
            // expired entry is removed, the cache is saved, and the URL is requested again.
            var hashKey = Encoding.ASCII.GetBytes(fullUrl).ComputeObjectId();
            if (_cache.ContainsKey(hashKey) &&
                _cache.TryGetValue(hashKey, out var container))
            {
                if (DateTime.UtcNow.DateTimeToUnixTimestamp() < container.validTo)
                {
                    ParseJsonResponse(container.response);
                    return;
                }

                _cache.Remove(hashKey);
                SaveCache();
            }

            StartCoroutine(ReadFromUrl(fullUrl));
        }

        /// <summary>
        /// Joins the pairs as key=value, sorted, with "&amp;" between them; for example q=cat,
        /// key=K, page=2 gives "key=K&amp;page=2&amp;q=cat". Values are not escaped here, so
        /// callers escape the query text themselves.
        /// </summary>
        private static string PrepareRequest([NotNull] IDictionary<string, string> dictionary)
        {
            var pairs = new string[dictionary.Count];
            var index = 0;
            foreach (var subPair in dictionary)
            {
                pairs[index++] = subPair.Key + "=" + subPair.Value;
            }

            Array.Sort(pairs);

            return string.Join("&", pairs);
        }

        private void ParseJsonResponse(string json)
        {
            // totalHits is read first but reported last, after the image list.
            var dictionary = (IDictionary<string, object>) Json.Deserialize(json);

            dictionary.TryGetValue("totalHits", out var maxResults);
            // A missing "hits" entry, or one that is not a list, gives "Bad response" and no
            // result event.
            if (dictionary.TryGetValue("hits", out var list))
            {
                var data = (IList<object>) list;

                if (data != null)
                {
                    // Each hit becomes one PixabayData. Fields missing from a hit fall back to 0
                    // or an empty string.
                    var searchImages = data.Cast<IDictionary<string, object>>().Select(dataDictionary => new PixabayData()
                    {
                        Id = ReadIntKey(dataDictionary, "id", 0),
                        PreviewHeight = ReadIntKey(dataDictionary, "previewHeight", 0),
                        WebformatHeight = ReadIntKey(dataDictionary, "webformatHeight", 0),
                        WebformatWidth = ReadIntKey(dataDictionary, "webformatWidth", 0),
                        PreviewWidth = ReadIntKey(dataDictionary, "previewWidth", 0),
                        PreviewUrl = ReadStringKey(dataDictionary, "previewURL", string.Empty),
                        WebformatUrl = ReadStringKey(dataDictionary, "webformatURL", string.Empty),
                        ImageWidth = ReadIntKey(dataDictionary, "imageWidth", 0),
                        ImageHeight = ReadIntKey(dataDictionary, "imageHeight", 0)
                    }).ToList();

                    OnSearchResult.Invoke(searchImages);
                    // Fired after OnSearchResult, so a listener that pages by this count sees it
                    // only after the results are delivered.
                    OnMaxResultsCount.Invoke(maxResults == null ? string.Empty : maxResults.ToString());
                }
                else
                {
                    OnApiError.Invoke("Bad response");
                }
            }
            else
            {
                OnApiError.Invoke("Bad response");
            }
        }

        /// <summary>
        /// A response is cached only when the request had no error and the URL has no entry yet. It
        /// is then parsed the same way a cache hit is.
        /// </summary>
        private IEnumerator ReadFromUrl([NotNull] string url)
        {
            var www = new WWW(url);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                var json = www.text;
                var hashKey = Encoding.ASCII.GetBytes(url).ComputeObjectId();
                if (!_cache.ContainsKey(hashKey))
                {
                    _cache.Add(hashKey, new PixabayCacheData()
                    {
                        cacheKey = hashKey,
                        response = json,
                        validTo = DateTime.UtcNow.DateTimeToUnixTimestamp() + _VALID_PERIOD
                    });

                    // The whole cache is serialized again, not just the new entry.
                    SaveCache();
                }

                ParseJsonResponse(json);
            }
            else
            {
                // Failed responses are not cached, so the next identical search sends the request
                // again.
                OnApiError.Invoke(www.error);
            }

            www.Dispose();
        }

        /// <summary>
        /// The query is "user " plus a random number, so each test sends a different URL. The test
        /// neither reads nor writes the search cache.
        /// </summary>
        private IEnumerator DoTestKey([NotNull] string apiKey)
        {
            var rnd = new System.Random();
            var dictionary = new Dictionary<string, string>
            {
                {"key", apiKey},
                {"page", "1"},
                {"per_page", "5"},
                {"q", UnityWebRequest.EscapeURL("user " + rnd.Next(int.MaxValue))}
            };
            var url = _API_URL + PrepareRequest(dictionary);

            var www = new WWW(url);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                // Assigning through the property persists the key; a failed test stores an empty
                // key instead.
                ApiKey = apiKey;
                OnTestOk.Invoke();
                www.Dispose();
                yield break;
            }

            ApiKey = string.Empty;
            // The response body is preferred, so the server's own message reaches OnTestFail when
            // there is one.
            var text = !string.IsNullOrEmpty(www.text) ? www.text : www.error;
            OnTestFail.Invoke(text);
            www.Dispose();
        }

        /// <summary>
        /// Parses the value's string form, so a boxed number of any integer type gives its int
        /// value, for example 640 gives 640. A missing key or a null dictionary returns defVal.
        /// </summary>
        private static int ReadIntKey(IDictionary<string, object> dict, string key, int defVal)
        {
            var result = defVal;
            if (dict != null && dict.TryGetValue(key, out var value))
            {
                result = int.Parse(value.ToString());
            }

            return result;
        }

        /// <summary>
        /// Returns the value's string form, or defVal when the key is absent or the dictionary is
        /// null.
        /// </summary>
        private static string ReadStringKey(IDictionary<string, object> dict, string key, string defVal)
        {
            var result = defVal;
            if (dict != null && dict.TryGetValue(key, out var value))
            {
                result = value.ToString();
            }

            return result;
        }
        
        /// <summary>
        /// PlayerPrefs.Save writes the prefs to disk right away rather than waiting for the
        /// application to quit.
        /// </summary>
        private void SaveCache()
        {
            PlayerPrefs.SetString(_CACHE_KEY, new PixabayCacheWrapper(_cache).toJson());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// When nothing is saved yet, the default JSON gives an empty array, so the cache starts
        /// empty. Each stored entry is indexed by its own cacheKey.
        /// </summary>
        private void Start()
        {
            var wrapper = JsonUtility.FromJson<PixabayCacheWrapper>(
                PlayerPrefs.GetString(_CACHE_KEY, "{\"cache\":[]}"));

            _cache = new Dictionary<string, PixabayCacheData>();
            if (wrapper.cache.Length <= 0) return;

            foreach (var value in wrapper.cache)
                _cache.Add(value.cacheKey, value);
        }

        /// <summary>
        /// Uses the stored ApiKey, not a caller's key. Each filter value is turned into its string
        /// form for the query.
        /// </summary>
        public void SearchVideos(string query, int page, PixabaySearchVideoFilter filterData)
        {
            var queryEscaped = UnityWebRequest.EscapeURL(query);
            if (queryEscaped.Length > _QUERY_LENGTH_LIMIT)
            {
                OnRequestTooLong.Invoke();
                return;
            }

            var dictionary = new Dictionary<string, string>
            {
                {"key", ApiKey},
                {"q", queryEscaped},
                {"lang", filterData.Language},
                {"video_type", filterData.TypeOfVideo},
                {"category", filterData.Category},
                {"min_width", filterData.MinimalWidth.ToString()},
                {"min_height", filterData.MinimalHeight.ToString()},
                {"editors_choice", filterData.EditorsChoice.ToString()},
                {"safesearch", filterData.SafeSearch.ToString()},
                {"order", filterData.SortOrder},
                {"page", string.Empty + page},
                {"per_page", string.Empty + _itemsPerPage}
            };
            // Uses the same cache and expiry rules as image searches. Video URLs use a different
            // base, so their hash keys differ from image keys.
            var fullUrl = _API_VIDEO_URL + PrepareRequest(dictionary);

            var hashKey = Encoding.ASCII.GetBytes(fullUrl).ComputeObjectId();
            if (_cache.ContainsKey(hashKey) &&
                _cache.TryGetValue(hashKey, out var container))
            {
                if (DateTime.UtcNow.DateTimeToUnixTimestamp() < container.validTo)
                {
                    ParseVideoResponse(container.response);
                    return;
                }

                _cache.Remove(hashKey);
                SaveCache();
            }

            StartCoroutine(RequestVideo(fullUrl));
        }

        /// <summary>
        /// Network failures go straight to OnApiError. Other responses are logged and then passed
        /// to ParseVideoResponse.
        /// </summary>
        IEnumerator RequestVideo(string uri)
        {
            using (var webRequest = UnityWebRequest.Get(uri))
            {
                yield return webRequest.SendWebRequest();

                // The text after the last "/" (the "?key=...&q=..." part for a search URL) is used
                // only as a label in the log lines.
                var segments = uri.Split('/');
                var lastSegment = segments.Length - 1;

                // Only network errors take this branch. Any other response is parsed, and cached
                // unless its HTTP status is an error.
                if (webRequest.isNetworkError)
                {
                    Debug.Log(segments[lastSegment] + ": Error: " + webRequest.error);
                    OnApiError.Invoke(webRequest.error);
                }
                else
                {
                    var json = webRequest.downloadHandler.text;
                    var hashKey = Encoding.ASCII.GetBytes(uri).ComputeObjectId();
                    if (!webRequest.isHttpError && !_cache.ContainsKey(hashKey))
                    {
                        _cache.Add(hashKey, new PixabayCacheData()
                        {
                            cacheKey = hashKey,
                            response = json,
                            validTo = DateTime.UtcNow.DateTimeToUnixTimestamp() + _VALID_PERIOD
                        });

                        SaveCache();
                    }

                    Debug.Log(segments[lastSegment] + ":\nReceived: " + json);
                    ParseVideoResponse(json);
                }
            }
        }

        /// <summary>
        /// Any failure here is caught and reported through OnApiError and the log, including a body
        /// that is not JSON, a hit that is not an object, or a field that cannot be converted. The
        /// top-level fields are filled first. Then each raw hit is converted into HitValues, and
        /// each entry of its Videos map into VideoValues under the same key.
        /// </summary>
        private void ParseVideoResponse(string result)
        {
            try
            {
                var response = new PixabayVideoResponse();
                var resultMap = (Dictionary<string, object>)Json.Deserialize(result);
                if (resultMap == null)
                {
                    // Throwing with the raw text puts the unparsed body into the error message.
                    throw new Exception(result);
                }
                
                resultMap.ParseAttributes(response, typeof(PixabayVideoResponse));

                foreach (var hit in response.Hits)
                {
                    var hitValue = new PixabayVideoResponse.PixabayVideoHit();

                    ((Dictionary<string, object>)hit).ParseAttributes(hitValue, typeof(PixabayVideoResponse.PixabayVideoHit));
                    response.HitValues.Add(hitValue);

                    foreach (var pair in hitValue.Videos)
                    {
                        var objectValue = new PixabayVideoResponse.PixabayVideoHit.PixabayVideoItem();

                        ((Dictionary<string, object>)pair.Value).ParseAttributes(objectValue, typeof(PixabayVideoResponse.PixabayVideoHit.PixabayVideoItem));
                        hitValue.VideoValues.Add(pair.Key, objectValue);
                    }
                }

                // Fired only after every hit and video entry has converted; one bad entry means no
                // result at all.
                OnSearchVideoResult.Invoke(response);
            }
            catch (Exception ex)
            {
                OnApiError.Invoke($"Bad response: {ex.Message}");
                Debug.LogException(ex);
            }
        }
    }
}
