/*
 * Uploads one local video to YouTube after a Google sign-in with the upload scope. TryUploadVideo
 * keeps the path in _videoPath and shows an alert that can be dismissed. Sign-in starts either at
 * once or when the callback listener starts. The returned code is traded for a token on the main
 * thread, and the token starts Upload as a coroutine, whose success alert offers to open the watch
 * page. _videoPath marks a pending upload: every callback checks it, and clearing it (by Dismiss,
 * Fail or the token step) makes the later steps do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TelneMex.OAuth2;
using TelneMex.UI.Alerts;
using MiniJSON;
using Svelto.Tasks;
using Svelto.Tasks.Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace TelneMex.Youtube
{
    /// <summary>
    /// Signs in with Google through the local callback listener and uploads a video to YouTube
    /// (resumable upload: the metadata is POSTed, then the bytes are PUT to the returned Location).
    /// </summary>
    public class YoutubeController : CodeGrantClient
    {
        private const string _CLIENT_ID = "YOUR_YOUTUBE_CLIENT_ID";
        private const string _CLIENT_SECRET = "YOUR_YOUTUBE_CLIENT_SECRET";
        private const string _AUTHORIZE_PATH = "/o/oauth2/auth";
        private const string _TOKEN_PATH = "/o/oauth2/token";
        private const string _UPLOAD_SCOPE = "https://www.googleapis.com/auth/youtube.upload";
        private const string _UPLOAD_URL = "https://www.googleapis.com/upload/youtube/v3/videos?uploadType=resumable&part=snippet,status";
        private const string _WATCH_URL = "https://www.youtube.com/watch?v=";

        public static readonly YoutubeController sharedInstance = new YoutubeController();

        /// <summary>
        /// Never set, so every video goes up as PRIVATE.
        /// </summary>
        private YoutubePrivacyEnum _privacy;

        /// <summary>
        /// Path of the video waiting for sign-in. Null means no upload is pending, and each sign-in
        /// callback returns or does nothing while it is null.
        /// </summary>
        private string _videoPath;
        private IAlertView _authorizationAlert;

        public YoutubeController() : base(_CLIENT_ID, _CLIENT_SECRET,
            new[] { "http://localhost:48101/", "http://localhost:48102/", "http://localhost:48103/" })
        {
            HostUrl = "https://accounts.google.com";
        }

        public void TryUploadVideo(string path)
        {
            // A missing file only shows an error: no path is kept and no sign-in starts.
            if (!File.Exists(path))
            {
                Alert.ShowErrorMessage(Constants.MSG_VIDEO_NOT_EXIST);
                return;
            }

            _videoPath = path;
            // The Dismiss button only clears the path, so a sign-in that finishes later is ignored
            // by the checks on _videoPath rather than cancelled.
            _authorizationAlert = Alert.Build(AlertType.Simple)
                .SetTitle(Constants.YOUTUBE_AUTH)
                .SetText(Constants.MSG_NOT_WANT_LOGIN)
                .SetFirstButtonText(Constants.DISMISS)
                .SetFirstButtonCallback(() => _videoPath = null);
            _authorizationAlert.Display();

            // If CallbackUrl is already set, sign-in starts now; otherwise it is left to
            // OnListenerStarted, which starts it while the path is still set.
            if (CallbackUrl != null)
            {
                SignIn();
            }
        }

        protected override string AuthorizePath => _AUTHORIZE_PATH;

        private void SignIn()
        {
            // A new state is created before each authorize request, and that request asks for the
            // upload scope alone.
            CreateState();
            Authorize(new[] { _UPLOAD_SCOPE });
        }

        protected override void OnListenerStarted()
        {
            if (_videoPath != null)
            {
                SignIn();
            }
        }

        protected override void OnAccessCodeResived(string code)
        {
            // The path is checked inside the main-thread action, so an upload dismissed before the
            // action runs requests no token.
            Utils.TaskUtil.RunInMainThread(() =>
            {
                if (_videoPath != null)
                {
                    RequestAccessToken(_TOKEN_PATH, code);
                }
            });
        }

        protected override void OnGetAccessCodeFailed(string message)
        {
            Utils.TaskUtil.RunInMainThread(() => Fail(message));
        }

        protected override void AccesDataWasRecived(AccessTokenResponse accessTokenData)
        {
            if (_videoPath == null)
            {
                return;
            }

            // The alert is dismissed and the path cleared before the upload starts, so a second
            // token arriving later returns at the check above and cannot start a second upload.
            // Failures inside Upload are shown by ShowRequestError, not by Fail.
            _authorizationAlert.Dismiss();
            var path = _videoPath;
            _videoPath = null;
            // Upload is an iterator, so none of its requests are made until it is scheduled here
            // on the coroutine scheduler.
            Upload(path, accessTokenData.AccessToken).ThreadSafeRunOnSchedule(StandardSchedulers.coroutineScheduler);
        }

        protected override void OnActivationFailed(ErrorResponse error)
        {
            // The error description is shown when it has text; otherwise the bare error code is
            // shown.
            Fail(!string.IsNullOrEmpty(error.ErrorDescription) ? error.ErrorDescription : error.Error);
        }

        private void Fail(string message)
        {
            // With no pending upload the error is dropped silently, for example a sign-in failure
            // after the user pressed Dismiss.
            if (_videoPath == null)
            {
                return;
            }

            _videoPath = null;
            _authorizationAlert.Dismiss();
            Alert.ShowErrorMessage(message);
        }

        private IEnumerable Upload(string path, string token)
        {
            // The title is the file name without its extension ("C:/clips/Trip 01.mp4" gives "Trip
            // 01"), and privacyStatus is the lower-cased name of _privacy.
            var metadata = Json.Serialize(new Dictionary<string, object>
            {
                { "snippet", new Dictionary<string, object> { { "title", Path.GetFileNameWithoutExtension(path) } } },
                { "status", new Dictionary<string, object> { { "privacyStatus", _privacy.ToString().ToLowerInvariant() } } }
            });

            string location;
            // The first request sends only the JSON metadata; its Location response header is the
            // session URL that the bytes are then PUT to.
            using (var request = new UnityWebRequest(_UPLOAD_URL, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(metadata))))
            {
                request.SetRequestHeader("Authorization", "Bearer " + token);
                request.SetRequestHeader("Content-Type", "application/json; charset=UTF-8");
                yield return request.SendWebRequest();

                // After a failed POST no file is sent.
                if (request.isNetworkError || request.isHttpError)
                {
                    ShowRequestError(request);
                    yield break;
                }

                // The header is read inside the using block, before the request is disposed.
                location = request.GetResponseHeader("Location");
            }

            string videoId;
            // The whole file is read into memory and sent in one PUT with the same bearer token.
            using (var request = new UnityWebRequest(location, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(File.ReadAllBytes(path))))
            {
                request.SetRequestHeader("Authorization", "Bearer " + token);
                request.SetRequestHeader("Content-Type", "video/*");
                yield return request.SendWebRequest();

                if (request.isNetworkError || request.isHttpError)
                {
                    ShowRequestError(request);
                    yield break;
                }

                // The final answer is a JSON object whose id completes the watch URL, so an id of
                // "abc" opens _WATCH_URL + "abc".
                var answer = (Dictionary<string, object>)Json.Deserialize(request.downloadHandler.text);
                videoId = answer["id"].ToString();
            }

            Alert.Build(AlertType.YesNo)
                .SetTitle(Constants.SUCCESS)
                .SetText(Constants.MSG_UPLOAD_VIDEO_SUCCESS)
                .SetFirstButtonText(Constants.OPEN)
                .SetFirstButtonCallback(() => Application.OpenURL(_WATCH_URL + videoId))
                .Display();
        }

        private static void ShowRequestError(UnityWebRequest request)
        {
            // The response body is shown when it has text; when it is empty, as after a network
            // error, the request's own error text is shown.
            var text = request.downloadHandler.text;
            Alert.ShowErrorMessage(!string.IsNullOrEmpty(text) ? text : request.error);
        }
    }
}
