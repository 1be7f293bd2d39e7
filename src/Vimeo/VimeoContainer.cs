/*
 * Vimeo client built on the upload base class: supplies the provider, the upload scope, the OAuth
 * paths and the redirect listeners. When an access token arrives for the current record,
 * CreateVideo asks the API for a tus upload sized to the file, stores the returned link and size
 * in the record, and starts a FileUploader. Key acts as a guard: a token or create reply that
 * arrives after the record has changed is dropped. DropUploader always forgets the uploader, but
 * stops it only when asked.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TelneMex.Core.Data;
using TelneMex.Models;
using TelneMex.OAuth2;
using TelneMex.Vimeo.Constants;
using MiniJSON;
using Svelto.Tasks;
using Svelto.Tasks.Unity;
using UnityEngine.Networking;

namespace TelneMex.Vimeo
{
    /// <summary>
    /// Uploads the FileUploadStatus records of the Vimeo provider: after the sign-in it creates the video
    /// (tus approach) and hands the upload link to the FileUploader.
    /// </summary>
    public class VimeoContainer : UploadClient
    {
        private const string _CLIENT_ID = "YOUR_VIMEO_CLIENT_ID";
        private const string _CLIENT_SECRET = "YOUR_VIMEO_CLIENT_SECRET";
        private const string _AUTHORIZE_PATH = "/oauth/authorize";
        private const string _TOKEN_PATH = "/oauth/access_token";
        private const string _CREATE_VIDEO_URL = "https://api.vimeo.com/me/videos";

        private FileUploader _uploader;

        /// <summary>
        /// The base receives the client credentials, three local redirect URIs and the API root.
        /// </summary>
        public VimeoContainer() : base(_CLIENT_ID, _CLIENT_SECRET,
            new[] { "http://localhost:48111/", "http://localhost:48112/", "http://localhost:48113/" }, "https://api.vimeo.com")
        {
        }

        protected override FileUploadStatus.ProviderType Provider => FileUploadStatus.ProviderType.Vimeo;

        protected override IEnumerable<string> Scope => new[] { "upload" };

        protected override string AuthorizePath => _AUTHORIZE_PATH;

        protected override string TokenPath => _TOKEN_PATH;

        protected override void DropUploader(bool stop)
        {
            // With stop false, only the reference is dropped and a running upload continues.
            if (stop && _uploader != null)
            {
                _uploader.Stop();
            }
            _uploader = null;
        }

        protected override void OnListenerStarted()
        {
            Configuration.IsVimeoAvailable = true;
        }

        protected override void AccesDataWasRecived(AccessTokenResponse accessTokenData)
        {
            // With no current record key, the token is ignored.
            if (Key == null)
            {
                return;
            }

            Status.AccessTokenData = accessTokenData;
            CreateVideo(Key).ThreadSafeRunOnSchedule(StandardSchedulers.coroutineScheduler);
        }

        private IEnumerable CreateVideo(string key)
        {
            // The size on disk is sent as upload.size and also becomes TotalBytes, so FileUploader
            // stops once the server offset reaches it.
            var size = new FileInfo(Status.FullPath).Length;
            var body = Json.Serialize(new Dictionary<string, object>
            {
                { "upload", new Dictionary<string, object> { { "approach", "tus" }, { "size", size } } },
                { "name", Status.Name }
            });

            // Sends a body such as {"upload":{"approach":"tus","size":600000},"name":"Clip"} as
            // UTF-8 JSON.
            using (var request = new UnityWebRequest(_CREATE_VIDEO_URL, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(body))))
            {
                request.SetRequestHeader("Authorization", "Bearer " + Status.AccessTokenData.AccessToken);
                request.SetRequestHeader("Accept", BuildAcceptsHeader("application/vnd.vimeo.*+json", ApiVersions.v3_4));
                request.SetRequestHeader("Content-Type", "application/json");
                yield return request.SendWebRequest();

                // A reply for a record that is no longer current is discarded without a report.
                if (Key != key)
                {
                    yield break;
                }

                // A network error has no body to parse, so the request's error text is reported
                // instead.
                if (request.isNetworkError)
                {
                    ReportError(request.error);
                    yield break;
                }

                // This is null when the body is empty or not JSON; on an HTTP error, request.error
                // is then used.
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

                // upload.upload_link is the tus endpoint that FileUploader patches.
                var upload = (Dictionary<string, object>)answer["upload"];
                Status.UploadPath = upload["upload_link"].ToString();
                Status.TotalBytes = (ulong)size;
                // The record is stored before uploading, so the link and size persist for
                // resuming.
                Configuration.MainStorage.Put(Status, key);

                // The uploader is kept so that DropUploader can stop it.
                _uploader = new FileUploader(key, Status);
                _uploader.Start();
            }
        }
    }
}
