/*
 * Fields of a Vimeo API error body, filled by ParseAttributes using exact keys; the JSON number
 * for error_code is converted to int.
 */
using System;
using TelneMex.Utils.JsonApi.Attributes;

namespace TelneMex.Vimeo.Models
{
    /// <summary>
    /// An error answer of the Vimeo API.
    /// </summary>
    public class ErrorResponse
    {
        [JsonApi("error", StringComparison.Ordinal)]
        public string Error;

        [JsonApi("link", StringComparison.Ordinal)]
        public string Link;

        [JsonApi("developer_message", StringComparison.Ordinal)]
        public string DeveloperMessage;

        [JsonApi("error_code", StringComparison.Ordinal)]
        public int ErrorCode;
    }
}
