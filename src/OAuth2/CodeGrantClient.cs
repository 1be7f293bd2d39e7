using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace TelneMex.OAuth2
{
    /// <summary>
    /// A client that signs in with an authorization code: the sign-in page at AuthorizePath, and the code
    /// exchanged by a form POST (grant_type=authorization_code, code, redirect_uri, client id and secret).
    /// </summary>
    public abstract class CodeGrantClient : AuthorizationClient
    {
        protected CodeGrantClient(string clientId, string clientSecret, string[] callbackUrlList)
            : base(clientId, clientSecret, callbackUrlList)
        {
        }

        protected abstract string AuthorizePath { get; }

        protected override string GetAuthorizationEndpoint(IEnumerable<string> scope)
        {
            return BuildUrl(AuthorizePath, GetQueryString(GetQueryStringsParams(scope)));
        }

        protected override UnityWebRequest CreateExchangeAccessCodeRequest(string url, string code)
        {
            var form = new WWWForm();
            form.AddField("grant_type", "authorization_code");
            form.AddField("code", code);
            form.AddField("redirect_uri", CallbackUrl);
            form.AddField("client_id", ClientId);
            form.AddField("client_secret", ClientSecret);
            return UnityWebRequest.Post(url, form);
        }
    }
}
