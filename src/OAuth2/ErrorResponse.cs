/*
 * Holds an OAuth2 error reply mapped from JSON keys. For network failures, Error carries the HTTP
 * response code instead.
 */
using System;
using TelneMex.Utils.JsonApi.Attributes;
using JetBrains.Annotations;

namespace TelneMex.OAuth2
{
	[Serializable]
	public class ErrorResponse
	{
		[PublicAPI, JsonApi("error", StringComparison.Ordinal)]
		public string Error { get; set; }
		
		[PublicAPI, JsonApi("error_description", StringComparison.Ordinal)]
		public string ErrorDescription { get; set; }
		
		[PublicAPI, JsonApi("error_uri", StringComparison.Ordinal)]
		public string ErrorUri { get; set; }
	}
}
