using System;
using System.Collections.Generic;
using TelneMex.Core.Data;
using TelneMex.Models;
using TelneMex.OAuth2;
using TelneMex.Utils;
using TelneMex.Wistia.Constants;
using UnityEngine.Networking;

namespace TelneMex.Wistia
{
    /// <summary>
    /// Uploads the FileUploadStatus records of the Wistia provider that appear in the main storage: signs
    /// in and hands the record to the FileUploader. Its errors are strings.
    /// </summary>
    public class WistiaController : AuthorizationClient, IContainerListener
    {
        private const string _CLIENT_ID = "YOUR_WISTIA_CLIENT_ID";
        private const string _CLIENT_SECRET = "YOUR_WISTIA_CLIENT_SECRET";
        private const string _UPLOAD_URL = "https://upload.wistia.com/";

        private string _key;
        private FileUploadStatus _status;
        private FileUploader _uploader;

        public WistiaController() : base(_CLIENT_ID, _CLIENT_SECRET,
            new[] { "http://localhost:48121/", "http://localhost:48122/", "http://localhost:48123/" })
        {
            HostUrl = "https://app.wistia.com";
            Configuration.MainStorage.SubscriberManager.Subscribe<FileUploadStatus>(this);
        }

        public void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
        {
            var status = value as FileUploadStatus;
            if (status == null || status.Provider != FileUploadStatus.ProviderType.Wistia || !(key is string))
            {
                return;
            }

            _key = key as string;
            _status = status;
            CreateState();
            Authorize(null);
        }

        public void ObjectWasModified<TKey, TValue>(object sender, TKey key, TValue value)
        {
        }

        public void ObjectWasRemoved<TKey>(object sender, TKey key, Type type)
        {
            if (_key != null && _key.Equals(key))
            {
                _key = null;
                _uploader = null;
            }
        }

        public void ObjectDidError<TKey, TError>(object sender, TKey key, TError error, Type type)
        {
            if (!(error is UploadCancelingException) || _key == null)
            {
                return;
            }

            if (_uploader != null)
            {
                _uploader.Cancel();
                _uploader = null;
            }

            var removedKey = _key;
            _key = null;
            Configuration.MainStorage.Remove<FileUploadStatus>(removedKey);
        }

        protected override void OnListenerStarted()
        {
            Configuration.IsWistiaAvailable = true;
        }

        protected override string GetAuthorizationEndpoint(IEnumerable<string> scope)
        {
            return BuildUrl(Endpoints.AUTHORIZE, GetQueryString(GetQueryStringsParams(scope)));
        }

        protected override void OnAccessCodeResived(string code)
        {
            TaskUtil.RunInMainThread(() =>
            {
                if (_key != null)
                {
                    RequestAccessToken(Endpoints.ACCESS_TOKEN, code);
                }
            });
        }

        protected override void OnGetAccessCodeFailed(string message)
        {
            TaskUtil.RunInMainThread(() => ReportError(message));
        }

        protected override UnityWebRequest CreateExchangeAccessCodeRequest(string url, string code)
        {
            var form = new UnityEngine.WWWForm();
            form.AddField("grant_type", "authorization_code");
            form.AddField("code", code);
            form.AddField("redirect_uri", CallbackUrl);
            form.AddField("client_id", ClientId);
            form.AddField("client_secret", ClientSecret);
            return UnityWebRequest.Post(url, form);
        }

        protected override void AccesDataWasRecived(AccessTokenResponse accessTokenData)
        {
            if (_key == null)
            {
                return;
            }

            _status.AccessTokenData = accessTokenData;
            _status.UploadPath = _UPLOAD_URL;
            Configuration.MainStorage.Put(_status, _key);

            _uploader = new FileUploader(_key, _status);
            _uploader.Start();
        }

        protected override void OnActivationFailed(ErrorResponse error)
        {
            ReportError(!string.IsNullOrEmpty(error.ErrorDescription) ? error.ErrorDescription : error.Error);
        }

        private void ReportError(string error)
        {
            if (_key != null)
            {
                Configuration.MainStorage.SubscriberManager.ObjectDidError(this, _key, error, typeof(FileUploadStatus));
            }
        }
    }
}
