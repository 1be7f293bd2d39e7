/*
 * Holds the fields of an OAuth2 token reply. Each property's JsonApi attribute names its JSON key,
 * matched ordinally, and JsonApi.ParseAttributes fills the properties from a deserialized
 * dictionary.
 */
using System;
using TelneMex.Utils.JsonApi.Attributes;
using TelneMex.Utils.JsonApi;
using JetBrains.Annotations;

namespace TelneMex.OAuth2
{
	public class AccessTokenResponse
	{
		[PublicAPI, JsonApi("access_token", StringComparison.Ordinal)]
		public string AccessToken { get; set; }

		[PublicAPI, JsonApi("token_type", StringComparison.Ordinal)]
		public string TokenType { get; set; }

		/// <summary>
		/// Under OAuth2 the lifetime is given in seconds.
		/// </summary>
		[PublicAPI, JsonApi("expires_in", StringComparison.Ordinal)]
		public int ExpiresIn { get; set; }

		[PublicAPI, JsonApi("refresh_token", StringComparison.Ordinal)]
		public string RefreshToken { get; set; }

		[PublicAPI, JsonApi("scope", StringComparison.Ordinal)]
		public string Scope { get; set; }

		[PublicAPI, JsonApi("created_at", StringComparison.Ordinal)]
		public int CreatedAt { get; set; }
	}
}
