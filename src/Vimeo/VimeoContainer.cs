// SKELETON
using System;
using System.Collections.Generic;
using TelneMex.OAuth2;
using UnityEngine.Networking;

namespace TelneMex.Vimeo
{
    public class VimeoContainer : AuthorizationClient
    {
        public VimeoContainer() : base("", "", new string[0])
        {
        }

        protected override void OnListenerStarted() => throw new NotImplementedException();

        protected override string GetAuthorizationEndpoint(IEnumerable<string> scope) => throw new NotImplementedException();

        protected override void OnAccessCodeResived(string code) => throw new NotImplementedException();

        protected override void OnGetAccessCodeFailed(string message) => throw new NotImplementedException();

        protected override UnityWebRequest CreateExchangeAccessCodeRequest(string url, string code) => throw new NotImplementedException();

        protected override void AccesDataWasRecived(AccessTokenResponse accessTokenData) => throw new NotImplementedException();

        protected override void OnActivationFailed(ErrorResponse error) => throw new NotImplementedException();
    }
}
