/*
 * Handles the Wistia part of the upload flow. It gives the base class a client id and secret,
 * three localhost callback addresses and the Wistia app host, then waits for token data. When the
 * token data arrives, it writes the token and the upload URL into the shared Status record and
 * saves that record under Key in main storage. It then starts a FileUploader built from the same
 * Key and Status. DropUploader later releases that uploader.
 */
using System.Collections.Generic;
using TelneMex.Core.Data;
using TelneMex.Models;
using TelneMex.OAuth2;
using TelneMex.Wistia.Constants;

namespace TelneMex.Wistia
{
    /// <summary>
    /// Uploads the FileUploadStatus records of the Wistia provider: after the sign-in it hands the record
    /// to the FileUploader. Its errors are strings.
    /// </summary>
    public class WistiaController : UploadClient
    {
        private const string _CLIENT_ID = "YOUR_WISTIA_CLIENT_ID";
        private const string _CLIENT_SECRET = "YOUR_WISTIA_CLIENT_SECRET";
        private const string _UPLOAD_URL = "https://upload.wistia.com/";

        private FileUploader _uploader;

        public WistiaController() : base(_CLIENT_ID, _CLIENT_SECRET,
            new[] { "http://localhost:48121/", "http://localhost:48122/", "http://localhost:48123/" }, "https://app.wistia.com")
        {
        }

        protected override FileUploadStatus.ProviderType Provider => FileUploadStatus.ProviderType.Wistia;

        protected override IEnumerable<string> Scope => null;

        protected override string AuthorizePath => Endpoints.AUTHORIZE;

        protected override string TokenPath => Endpoints.ACCESS_TOKEN;

        protected override void DropUploader(bool stop)
        {
            // The uploader is cancelled only when asked to stop; otherwise it is just forgotten.
            // In both cases the field is cleared, so a later token builds a fresh uploader.
            if (stop && _uploader != null)
            {
                _uploader.Cancel();
            }
            _uploader = null;
        }

        protected override void OnListenerStarted()
        {
            Configuration.IsWistiaAvailable = true;
        }

        protected override void AccesDataWasRecived(AccessTokenResponse accessTokenData)
        {
            // Without a Key there is nothing to store the record under, so the token data is
            // dropped and no upload starts.
            if (Key == null)
            {
                return;
            }

            Status.AccessTokenData = accessTokenData;
            Status.UploadPath = _UPLOAD_URL;
            // The record is saved with the token and upload URL already in it, before the uploader
            // is built from the same Key and Status.
            Configuration.MainStorage.Put(Status, Key);

            _uploader = new FileUploader(Key, Status);
            _uploader.Start();
        }
    }
}
