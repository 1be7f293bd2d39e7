/*
 * Runs a two-step upload dialog for a video service. TryUploadVideo remembers the file, then shows
 * the key panel or, if a key is already stored, loads projects; OnConnect loads projects with the
 * typed key. A successful LoadProjects stores the key, fills the dropdown and shows the upload
 * panel. OnUpload then posts the file to the hosting endpoint and imports the returned link into
 * the chosen project. _videoPath and _projectIds carry state between these steps, so OnUpload
 * relies on an earlier successful LoadProjects.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelneMex.UI.Alerts;
using MiniJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace TelneMex.Vidello
{
    /// <summary>
    /// The Vidello window: the key panel asks for the API key, the upload panel for a project (the leading
    /// empty option means none) and a name. The video goes to the file hosting, then its link is imported
    /// into the project.
    /// </summary>
    public class VidelloController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the most recently awakened instance is the one held here.
        /// </summary>
        public static VidelloController sharedInstance;

        [SerializeField]
        private GameObject _keyPanel;

        [SerializeField]
        private InputField _apiKey;

        [SerializeField]
        private GameObject _uploadPanel;

        [SerializeField]
        private Dropdown _projects;

        [SerializeField]
        private InputField _videoName;

        /// <summary>
        /// Holds the project ids in dropdown order without the leading blank option, so option i
        /// maps to index i - 1.
        /// </summary>
        private readonly List<string> _projectIds = new List<string>();
        /// <summary>
        /// Set by TryUploadVideo and cleared by OnClose. LoadProjects reads it for the default name
        /// and Upload reads it for the file.
        /// </summary>
        private string _videoPath;

        private void Awake()
        {
            sharedInstance = this;
        }

        public void TryUploadVideo(string path)
        {
            _videoPath = path;
            // A missing preference reads as empty, so an absent key and an empty key both lead to
            // the key panel.
            var key = PlayerPrefs.GetString(Constants.VIDELLO_APIKEY_PROPERTY_NAME, string.Empty);
            if (string.IsNullOrEmpty(key))
            {
                ShowPanel(_keyPanel);
                return;
            }

            StartCoroutine(LoadProjects(key));
        }

        public void OnConnect()
        {
            var key = _apiKey.text;
            if (string.IsNullOrEmpty(key))
            {
                Alert.ShowWarningMessage(Constants.VIDELLO_API_KEY_IS_EMPTY);
                return;
            }

            StartCoroutine(LoadProjects(key));
        }

        public void OnUpload()
        {
            var videoName = _videoName.text;
            if (string.IsNullOrEmpty(videoName))
            {
                Alert.ShowWarningMessage(Constants.VIDELLO_INSTERT_VIDEO_NAME_MSG);
                return;
            }

            // Option 0 is the blank placeholder. For example, choosing option 2 uploads to
            // _projectIds[1].
            if (_projects.value <= 0)
            {
                Alert.ShowWarningMessage(Constants.VIDELLO_PROJECT_NOT_SELECTED_MSG);
                return;
            }

            StartCoroutine(Upload(_projectIds[_projects.value - 1], videoName));
        }

        public void OnClose()
        {
            _videoPath = null;
            // Passing null hides both panels, because neither panel equals null.
            ShowPanel(null);
        }

        private void ShowPanel(GameObject panel)
        {
            _keyPanel.SetActive(panel == _keyPanel);
            _uploadPanel.SetActive(panel == _uploadPanel);
        }

        private static UnityWebRequest Authorized(UnityWebRequest request, string key)
        {
            // Every authorized call carries both headers; the file-hosting post in Upload is sent
            // without them.
            request.SetRequestHeader("X-Api-Key", key);
            request.SetRequestHeader("X-Secret-Key", Constants.VIDELLO_SECRET_KEY);
            return request;
        }

        private static string ReadError(UnityWebRequest request)
        {
            // Uses the body's JSON "error" field when there is one. If the body is not an object
            // or has no such field, it falls back to UnityWebRequest.error.
            var answer = Json.Deserialize(request.downloadHandler.text ?? string.Empty) as Dictionary<string, object>;
            return answer != null && answer.ContainsKey("error") ? answer["error"].ToString() : request.error;
        }

        private IEnumerator LoadProjects(string key)
        {
            using (var request = Authorized(UnityWebRequest.Get(Constants.VIDELLO_PROJECTS_LIST_REQUEST_URL), key))
            {
                yield return request.SendWebRequest();

                // This is checked before the general failure test because this code is also an
                // HTTP error. Deleting the stored key makes the next TryUploadVideo ask for a key
                // again.
                if (request.responseCode == Constants.VIDELLO_AUTHORIZATION_FAILED_ERROR_CODE)
                {
                    PlayerPrefs.DeleteKey(Constants.VIDELLO_APIKEY_PROPERTY_NAME);
                    Alert.ShowErrorMessage(ReadError(request));
                    ShowPanel(_keyPanel);
                    yield break;
                }

                // Other failures keep the stored key and leave the panels unchanged.
                if (request.isNetworkError || request.isHttpError)
                {
                    Alert.ShowErrorMessage(ReadError(request));
                    yield break;
                }

                // The key is saved only after the server accepts it, so a mistyped key is never
                // remembered.
                PlayerPrefs.SetString(Constants.VIDELLO_APIKEY_PROPERTY_NAME, key);
                PlayerPrefs.Save();

                // Expects an object with a "projects" array whose items are objects, each having
                // "id" and "name"; any other shape throws inside the coroutine.
                var answer = (Dictionary<string, object>)Json.Deserialize(request.downloadHandler.text);
                var projects = ((List<object>)answer["projects"]).Cast<Dictionary<string, object>>().ToList();
                // With no projects, the dropdown keeps its previous options and the panels stay as
                // they are.
                if (projects.Count == 0)
                {
                    Alert.ShowWarningMessage(Constants.VIDELLO_PROJECT_LIST_EMPTY_MSG);
                    yield break;
                }

                // Clearing and refilling together with the options keeps ids and options aligned.
                _projectIds.Clear();
                _projectIds.AddRange(projects.Select(project => project["id"].ToString()));
                var options = new List<Dropdown.OptionData> { new Dropdown.OptionData(string.Empty) };
                options.AddRange(projects.Select(project => new Dropdown.OptionData(project["name"].ToString())));
                _projects.options = options;
                // Resetting to the blank option forces a fresh choice before OnUpload accepts it.
                _projects.value = 0;
                // The default name is the file name without its extension, so "clips/intro.mp4"
                // becomes "intro".
                _videoName.text = Path.GetFileNameWithoutExtension(_videoPath);
                ShowPanel(_uploadPanel);
            }
        }

        private IEnumerator Upload(string projectId, string videoName)
        {
            var key = PlayerPrefs.GetString(Constants.VIDELLO_APIKEY_PROPERTY_NAME, string.Empty);
            string link = null;

            var fileForm = new WWWForm();
            // The whole file is read into memory and always labeled video/mp4, whatever its
            // extension.
            fileForm.AddBinaryData("file", File.ReadAllBytes(_videoPath), Path.GetFileName(_videoPath), "video/mp4");
            using (var request = UnityWebRequest.Post(Constants.VIDELLO_FILE_HOSTING_URL, fileForm))
            {
                yield return request.SendWebRequest();

                if (!request.isNetworkError && !request.isHttpError)
                {
                    var answer = Json.Deserialize(request.downloadHandler.text) as Dictionary<string, object>;
                    // The link stays null on a failed request, a non-object body or a missing
                    // "link" field, and all three cases show the same error.
                    link = answer != null && answer.ContainsKey("link") ? answer["link"].ToString() : null;
                }
            }

            if (link == null)
            {
                Alert.ShowErrorMessage(Constants.VIDELLO_UPLOAD_ERROR_MSG);
                yield break;
            }

            var importForm = new WWWForm();
            importForm.AddField("link", link);
            importForm.AddField("project_id", projectId);
            importForm.AddField("name", videoName);
            using (var request = Authorized(UnityWebRequest.Post(Constants.VIDELLO_VIDEO_EXPORT_REQUEST_URL, importForm), key))
            {
                yield return request.SendWebRequest();

                // Import failures show the fixed upload message, not the server's error text.
                if (request.isNetworkError || request.isHttpError)
                {
                    Alert.ShowErrorMessage(Constants.VIDELLO_UPLOAD_ERROR_MSG);
                    yield break;
                }
            }

            // OnClose clears the path and hides both panels before the success alert shows the
            // video name.
            OnClose();
            Alert.Build(AlertType.Simple).SetTitle(Constants.SUCCESS).SetText(videoName).Display();
        }
    }
}
