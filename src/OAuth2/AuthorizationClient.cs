/*
 * Runs the client side of an OAuth2 authorization-code flow, with subclasses supplying endpoints,
 * requests and result handling. The constructor starts a local HttpListener on one of the callback
 * URLs, stores it in CallbackUrl and calls OnListenerStarted. Authorize opens the authorization
 * page in the browser. The browser's redirect reaches ListenerCallback, which checks the state,
 * answers with an HTML page and passes the code or error on. RequestAccessToken then exchanges the
 * code on a coroutine and reports the parsed token or error through the abstract hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

using TelneMex.Utils.JsonApi;

using MiniJSON;

using Svelto.Tasks;
using Svelto.Tasks.Unity;

using UnityEngine;

namespace TelneMex.OAuth2
{
	public abstract class AuthorizationClient : IDisposable
	{
		protected readonly string ClientId;
		protected readonly string ClientSecret;
		protected string HostUrl;
		
		/// <summary>
		/// This is null until StartListener succeeds, so query parameters built before then carry a
		/// null redirect_uri.
		/// </summary>
		protected string CallbackUrl { get; private set; }

		protected AuthorizationClient(string clientId, string clientSecret, string[] callbackUrlList)
		{
			ClientId = clientId;
			ClientSecret = clientSecret;
			
			// Without HttpListener support no listener starts, CallbackUrl stays null and
			// OnListenerStarted is never called.
			if (HttpListener.IsSupported)
			{
				StartListener(callbackUrlList).ThreadSafeRunOnSchedule(StandardSchedulers.coroutineScheduler);
			}
		}
		~AuthorizationClient()
		{
			Dispose();
		}

		public virtual void Dispose()
		{
			if (_httpListener != null)
			{
				_httpListener.Close();
				_httpListener = null;
			}
		}
		
		/// <summary>
		/// Tries the URLs in turn, wrapping to index 0 after the last, and waits one real-time
		/// second between attempts until one starts. For example, with three URLs where the first
		/// two fail, it starts on index 2.
		/// </summary>
		private IEnumerator StartListener(string[] callbackUrlList)
		{
			var urlIndex = 0;
			var isRequireStart = true;

			while (isRequireStart)
			{
				try
				{
					_httpListener = new HttpListener();
				    _httpListener.Prefixes.Add(callbackUrlList[urlIndex]);

					_httpListener.Start();
					_httpListener.BeginGetContext(ListenerCallback, _httpListener);

					isRequireStart = false;
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
					// The failed listener is closed before the next attempt so its prefix is
					// released.
					_httpListener.Close();
					urlIndex = ++urlIndex % callbackUrlList.Length;
				}

				if (isRequireStart)
				{
					yield return new WaitForSecondsRealtime(1f);
				}
			}

			CallbackUrl = callbackUrlList[urlIndex];

			OnListenerStarted();
		}
		
		protected void Authorize(IEnumerable<string> scope)
		{
			var route = GetAuthorizationEndpoint(scope);
			Application.OpenURL(route);
		}

		protected string BuildUrl(string route, string queryString)
		{
			return HostUrl + route + queryString;
		}

		/// <summary>
		/// State is included only after CreateState has run. Scope entries are joined with spaces,
		/// so {"read","write"} becomes "read write".
		/// </summary>
		protected IDictionary<string, string> GetQueryStringsParams(IEnumerable<string> scope)
		{
			var parameters = new Dictionary<string, string>
	        {
	            { "response_type", "code" },

	            { "client_id", ClientId },

	            { "redirect_uri", CallbackUrl }
	        };

		    if (!String.IsNullOrEmpty(_stateValue))
		    {
			    parameters.Add("state", _stateValue);
		    }

		    if (scope != null)
		    {
			    parameters.Add("scope", string.Join(" ", scope.ToArray()));
		    }

	        return parameters;
	    }

		/// <summary>
		/// Escapes each key and value and joins the pairs with '&amp;', giving for example
		/// "?response_type=code&amp;client_id=abc". The '?' is prepended even when the dictionary
		/// is empty, which gives "?".
		/// </summary>
		protected virtual string GetQueryString(IDictionary<string, string> queryParams)
		{
			var sb = new StringBuilder(string.Empty);

			foreach (var item in queryParams)
			{
				if (sb.Length > 0)
				{
					sb.Append("&");
				}
				sb.AppendFormat("{0}={1}",
						WWW.EscapeURL(item.Key), WWW.EscapeURL(item.Value));
			}
				
			sb.Insert(0, "?");
			return sb.ToString();
		}

		/// <summary>
		/// Produces 32 hex characters. Once it is set, ListenerCallback rejects any redirect whose
		/// state differs.
		/// </summary>
		protected void CreateState()
		{
			_stateValue = Guid.NewGuid().ToString().Replace("-", String.Empty);
		}
		
		protected void RequestAccessToken(string endpoint, string code)
		{
			var url = HostUrl + endpoint;

			ExchangeAccessCode(url, code).ThreadSafeRunOnSchedule(StandardSchedulers.coroutineScheduler);
		}

		/// <summary>
		/// Waits one scaled second, then sends the subclass's request. A network error reports the
		/// response code and error text; an HTTP error parses the body into an ErrorResponse;
		/// success parses it into an AccessTokenResponse. The using block disposes the request on
		/// every path.
		/// </summary>
		private IEnumerable ExchangeAccessCode(string url, string code)
		{
			yield return new WaitForSeconds(1.0f);
			
			using (var request = CreateExchangeAccessCodeRequest(url, code))
        	{
        		yield return request.SendWebRequest();
        		
    			if (request.isNetworkError)
    			{
    				OnActivationFailed(new ErrorResponse(){ Error = request.responseCode.ToString(), ErrorDescription = request.error });
    				yield break;
    			}
    
    			if (request.isHttpError)
    			{
    				var errorJson = System.Text.Encoding.UTF8.GetString (request.downloadHandler.data);
    
    				var errorDictionary = (Dictionary<string, object>)Json.Deserialize(errorJson);
    				var errorResponse = new ErrorResponse();
    				Utils.JsonApi.JsonApi.ParseAttributes(errorDictionary, errorResponse, typeof(ErrorResponse));
    				OnActivationFailed(errorResponse);
    				yield break;
    			}
    
    			var json = System.Text.Encoding.UTF8.GetString (request.downloadHandler.data);
    
    			var responseDictionary = (Dictionary<string, object>)Json.Deserialize(json);
    			var accessTokenResponse = new AccessTokenResponse();
    			Utils.JsonApi.JsonApi.ParseAttributes(responseDictionary, accessTokenResponse, typeof(AccessTokenResponse));
    
			    AccesDataWasRecived(accessTokenResponse);
        	}
		}

		/// <summary>
		/// HttpListener invokes this on a thread-pool thread, so OnAccessCodeResived and
		/// OnGetAccessCodeFailed run off Unity's main thread.
		/// </summary>
		private void ListenerCallback(IAsyncResult result)
		{
			Debug.Log("Have response");
			string responseString;
			var listener = (HttpListener)result.AsyncState;
			HttpListenerContext context;
			try
			{
				context = listener.EndGetContext(result);
				// Re-arming before handling the request keeps the listener accepting later
				// redirects.
				listener.BeginGetContext(ListenerCallback, listener);
			}
			catch (Exception exception) when (exception is ObjectDisposedException || exception is HttpListenerException)
			{
				// Dispose closed the listener while it waited
				return;
			}

			// Use the context object to stream out a response to the browser
			HttpListenerRequest request = context.Request;

			// Once a state was created, a missing or different state closes the response with no
			// body.
			if (!String.IsNullOrEmpty(_stateValue) &&
					!string.Equals(request.QueryString["state"], _stateValue, StringComparison.Ordinal))
			{
				Debug.LogWarning(Constants.AUTHENTICATION_UNDEFINED_ERROR);
				context.Response.Close();
				return;
			}

			// An error takes precedence over a code. The error text is HTML-encoded before it goes
			// into the page.
			if (request.QueryString["error"] != null)
			{
				responseString = string.Format(Constants.HTML_AUTHENTICATION_ERROR,
						WebUtility.HtmlEncode(request.QueryString["error"]));
				OnGetAccessCodeFailed(request.QueryString["error"]);
			}
			else if (request.QueryString["code"] != null)
			{
				responseString = Constants.HTML_AUTHENTICATION_SUCCESSFUL;
				OnAccessCodeResived(request.QueryString["code"]);
			}
			else
			{
				Debug.LogWarning(Constants.AUTHENTICATION_UNDEFINED_ERROR);
				context.Response.Close();
				return;
			}

			var response = context.Response;
			var buffer = Encoding.UTF8.GetBytes(responseString);

			// The length is set before writing, and closing the stream completes the response to
			// the browser.
			response.ContentLength64 = buffer.Length;

			var output = response.OutputStream;
			output.Write(buffer, 0, buffer.Length);
			output.Close();
		}

		protected abstract void OnListenerStarted();
		protected abstract string GetAuthorizationEndpoint(IEnumerable<string> scope);
		protected abstract void OnAccessCodeResived(string code);
		protected abstract void OnGetAccessCodeFailed(string message);
		protected abstract UnityEngine.Networking.UnityWebRequest CreateExchangeAccessCodeRequest(string url, string code);
		protected abstract void AccesDataWasRecived(AccessTokenResponse accessTokenData);
		protected abstract void OnActivationFailed(ErrorResponse error);
		
		/// <summary>
		/// For example, ("application/json", "v2") gives "application/json;v2".
		/// </summary>
		public static string BuildAcceptsHeader(string responseType, string apiVersion)
		{
			return string.Format("{0};{1}",
				responseType, apiVersion);
		}

		private string _stateValue;
		private HttpListener _httpListener;
	}
}
