// SKELETON
using System;
using System.Collections.Generic;
using TelneMex.OAuth2;
using UnityEngine.Networking;

namespace TelneMex.Youtube
{
    public class YoutubeController : AuthorizationClient
    {
        public static readonly YoutubeController sharedInstance = new YoutubeController();

        public YoutubeController() : base("", "", new string[0])
        {
        }

        public void TryUploadVideo(string path) => throw new NotImplementedException();

        protected override void OnListenerStarted() => throw new NotImplementedException();

        protected override string GetAuthorizationEndpoint(IEnumerable<string> scope) => throw new NotImplementedException();

        protected override void OnAccessCodeResived(string code) => throw new NotImplementedException();

        protected override void OnGetAccessCodeFailed(string message) => throw new NotImplementedException();

        protected override UnityWebRequest CreateExchangeAccessCodeRequest(string url, string code) => throw new NotImplementedException();

        protected override void AccesDataWasRecived(AccessTokenResponse accessTokenData) => throw new NotImplementedException();

        protected override void OnActivationFailed(ErrorResponse error) => throw new NotImplementedException();
    }
}
