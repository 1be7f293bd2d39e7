using System;
using System.Collections.Generic;
using TelneMex.Utils.JsonApi.Attributes;
using JetBrains.Annotations;

namespace TelneMex.Models.PixabayVideo
{
    /// <summary>
    /// Media models.
    /// </summary>
	public class PixabayVideoResponse
	{
        /// <summary>
        /// Max objects number that could be returned by a request.
        /// </summary>
        [PublicAPI]
        [JsonApi("total", StringComparison.Ordinal)]
        public int Total;

        /// <summary>
        /// Actual number of prepared objects in response.
        /// </summary>
        [PublicAPI]
        [JsonApi("totalHits", StringComparison.Ordinal)]
        public int TotalHits;

        /// <summary>
        /// Array of video descriptions.
        /// </summary>
        [PublicAPI]
        [JsonApi("hits", StringComparison.Ordinal)]
        public List<object> Hits;

        /// <summary>
        /// Value-formatted list of media descriptions.
        /// </summary>
        public readonly List<PixabayVideoHit> HitValues = new List<PixabayVideoHit>();

        /// <summary>
        /// Class describes the item in video hits.
        /// </summary>
        public class PixabayVideoHit
        {
            /// <summary>
            /// Video ID.
            /// </summary>
            [PublicAPI]
            [JsonApi("id", StringComparison.Ordinal)]
            public int Id;

            /// <summary>
            /// URL of the video description.
            /// </summary>
            [PublicAPI]
            [JsonApi("pageURL", StringComparison.Ordinal)]
            public string PageUrl;

            /// <summary>
            /// Video type.
            /// </summary>
            [PublicAPI]
            [JsonApi("type", StringComparison.Ordinal)]
            public string VideoType;

            /// <summary>
            /// Strings keywords describing the video.
            /// </summary>
            [PublicAPI]
            [JsonApi("tags", StringComparison.Ordinal)]
            public string Tags;

            /// <summary>
            /// Duration in seconds.
            /// </summary>
            [PublicAPI]
            [JsonApi("duration", StringComparison.Ordinal)]
            public long Duration;

            /// <summary>
            /// Preview image ID.
            /// </summary>
            [PublicAPI]
            [JsonApi("picture_id", StringComparison.Ordinal)]
            public string PictureId;

            /// <summary>
            /// List of available video resolutions.
            /// </summary>
            [PublicAPI]
            [JsonApi("videos", StringComparison.Ordinal)]
            public Dictionary<string, object> Videos;

            /// <summary>
            /// Value-formatted list of video resolutions.
            /// </summary>
            public readonly IDictionary<string, PixabayVideoItem> VideoValues = new Dictionary<string, PixabayVideoItem>();

            /// <summary>
            /// Metrica: Views.
            /// </summary>
            [PublicAPI]
            [JsonApi("views", StringComparison.Ordinal)]
            public int Views;

            /// <summary>
            /// Metrica: Downloads.
            /// </summary>
            [PublicAPI]
            [JsonApi("downloads", StringComparison.Ordinal)]
            public int Downloads;

            /// <summary>
            /// Metrica: Favorites.
            /// </summary>
            [PublicAPI]
            [JsonApi("favorites", StringComparison.Ordinal)]
            public int Favorites;

            /// <summary>
            /// Metrica: Likes.
            /// </summary>
            [PublicAPI]
            [JsonApi("likes", StringComparison.Ordinal)]
            public int Likes;

            /// <summary>
            /// Metrica: Comments.
            /// </summary>
            [PublicAPI]
            [JsonApi("comments", StringComparison.Ordinal)]
            public int Comments;

            /// <summary>
            /// User defined identifier.
            /// </summary>
            [PublicAPI]
            [JsonApi("user_id", StringComparison.Ordinal)]
            public int UserId;

            /// <summary>
            /// User name.
            /// </summary>
            [PublicAPI]
            [JsonApi("user", StringComparison.Ordinal)]
            public string User;

            /// <summary>
            /// User preview image URL.
            /// </summary>
            [PublicAPI]
            [JsonApi("userImageURL", StringComparison.Ordinal)]
            public string UserImageUrl;

            /// <summary>
            /// Video resolution explanation.
            /// </summary>
		    public class PixabayVideoItem
		    {
                /// <summary>
                /// Direct video URL.
                /// </summary>
                [PublicAPI]
				[JsonApi("url", StringComparison.Ordinal)]
				public string Url;

                /// <summary>
                /// Width in pixels.
                /// </summary>
                [PublicAPI]
				[JsonApi("width", StringComparison.Ordinal)]
				public int Width;

                /// <summary>
                /// Height in pixels.
                /// </summary>
                [PublicAPI]
				[JsonApi("height", StringComparison.Ordinal)]
				public int Height;

                /// <summary>
                /// File size.
                /// </summary>
                [PublicAPI]
				[JsonApi("size", StringComparison.Ordinal)]
				public long Size;
		    }
		}
	}
}
