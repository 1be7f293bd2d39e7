using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TelneMex.Core.Data;
using TelneMex.Models;
using TelneMex.OAuth2;
using TelneMex.Utils;
using TelneMex.Vimeo.Constants;
using MiniJSON;
using Svelto.Tasks;
using Svelto.Tasks.Unity;
using UnityEngine.Networking;
using ErrorResponse = TelneMex.OAuth2.ErrorResponse;

namespace TelneMex.Vimeo
{
    /// <summary>
    /// Uploads the FileUploadStatus records of the Vimeo provider that appear in the main storage: signs
    /// in, creates the video (tus approach) and hands the upload link to the FileUploader.
    /// </summary>
    public class VimeoContainer : AuthorizationClient, IContainerListener
    {
        private const string _CLIENT_ID = "YOUR_VIMEO_CLIENT_ID";
        private const string _CLIENT_SECRET = "YOUR_VIMEO_CLIENT_SECRET";
        private const string _AUTHORIZE_PATH = "/oauth/authorize";
        private const string _TOKEN_PATH = "/oauth/access_token";
        private const string _CREATE_VIDEO_URL = "https://api.vimeo.com/me/videos";

        private string _key;
        private FileUploadStatus _status;
        private FileUploader _uploader;

        public VimeoContainer() : base(_CLIENT_ID, _CLIENT_SECRET,
            new[] { "http://localhost:48111/", "http://localhost:48112/", "http://localhost:48113/" })
        {
            HostUrl = "https://api.vimeo.com";
            Configuration.MainStorage.SubscriberManager.Subscribe<FileUploadStatus>(this);
        }

        public void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
        {
            var status = value as FileUploadStatus;
            if (status == null || status.Provider != FileUploadStatus.ProviderType.Vimeo || !(key is string))
            {
                return;
            }

            _key = key as string;
            _status = status;
            CreateState();
            Authorize(new[] { "upload" });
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
                _uploader.Stop();
                _uploader = null;
            }

            var removedKey = _key;
            _key = null;
            Configuration.MainStorage.Remove<FileUploadStatus>(removedKey);
        }

        protected override void OnListenerStarted()
        {
            Configuration.IsVimeoAvailable = true;
        }

        protected override string GetAuthorizationEndpoint(IEnumerable<string> scope)
        {
            return BuildUrl(_AUTHORIZE_PATH, GetQueryString(GetQueryStringsParams(scope)));
        }

        protected override void OnAccessCodeResived(string code)
        {
            TaskUtil.RunInMainThread(() =>
            {
                if (_key != null)
                {
                    RequestAccessToken(_TOKEN_PATH, code);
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
            CreateVideo(_key).ThreadSafeRunOnSchedule(StandardSchedulers.coroutineScheduler);
        }

        protected override void OnActivationFailed(ErrorResponse error)
        {
            ReportError(!string.IsNullOrEmpty(error.ErrorDescription) ? error.ErrorDescription : error.Error);
        }

        private void ReportError<TError>(TError error)
        {
            if (_key != null)
            {
                Configuration.MainStorage.SubscriberManager.ObjectDidError(this, _key, error, typeof(FileUploadStatus));
            }
        }

        private IEnumerable CreateVideo(string key)
        {
            var size = new FileInfo(_status.FullPath).Length;
            var body = Json.Serialize(new Dictionary<string, object>
            {
                { "upload", new Dictionary<string, object> { { "approach", "tus" }, { "size", size } } },
                { "name", _status.Name }
            });

            using (var request = new UnityWebRequest(_CREATE_VIDEO_URL, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(body))))
            {
                request.SetRequestHeader("Authorization", "Bearer " + _status.AccessTokenData.AccessToken);
                request.SetRequestHeader("Accept", BuildAcceptsHeader("application/vnd.vimeo.*+json", ApiVersions.v3_4));
                request.SetRequestHeader("Content-Type", "application/json");
                yield return request.SendWebRequest();

                if (_key != key)
                {
                    yield break;
                }

                if (request.isNetworkError)
                {
                    ReportError(request.error);
                    yield break;
                }

                var answer = (Dictionary<string, object>)Json.Deserialize(request.downloadHandler.text);
                if (request.isHttpError)
                {
                    var errorResponse = new Models.ErrorResponse();
                    if (answer != null)
                    {
                        Utils.JsonApi.JsonApi.ParseAttributes(answer, errorResponse, typeof(Models.ErrorResponse));
                    }
                    else
                    {
                        errorResponse.Error = request.error;
                    }
                    ReportError(errorResponse);
                    yield break;
                }

                var upload = (Dictionary<string, object>)answer["upload"];
                _status.UploadPath = upload["upload_link"].ToString();
                _status.TotalBytes = (ulong)size;
                Configuration.MainStorage.Put(_status, key);

                _uploader = new FileUploader(key, _status);
                _uploader.Start();
            }
        }
    }
}
