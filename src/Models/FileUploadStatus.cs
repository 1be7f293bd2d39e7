using System;
using TelneMex.OAuth2;
using JetBrains.Annotations;

namespace TelneMex.Models
{
    /// <summary>
    ///     Data class that describe the status of an all uploaded files.
    ///     Using to determine whether all files are uploaded correctly.
    /// </summary>
    [Serializable]
    public class FileUploadStatus
    {
        /// <summary>
        ///     An information about authorization.
        /// </summary>
        public AccessTokenResponse AccessTokenData;
        /// <summary>
        ///     Full path to the file.
        /// </summary>
        [CanBeNull] public string FullPath;
        /// <summary>
        ///     File name
        /// </summary>
        [CanBeNull] public string Name;
        /// <summary>
        ///     Upload provider type.
        /// </summary>
        public ProviderType Provider;
        /// <summary>
        ///     Value representing the total bytes that are need to be uploaded.
        /// </summary>
        public ulong TotalBytes;

        /// <summary>
        ///     Value representing the actually uploaded bytes.
        /// </summary>
        public ulong UploadedBytes;

        /// <summary>
        ///     Upload (file) path.
        /// </summary>
        public string UploadPath;

        /// <summary>
        ///     Describing uploading provider.
        /// </summary>
        public enum ProviderType
        {
            [UsedImplicitly] Unknown,
            Vimeo,
            Wistia
        }
    }
}
