using System;
using TelneMex.Utils.JsonApi.Attributes;

namespace TelneMex.Wistia.Models
{
    /// <summary>
    /// An error answer of the Wistia upload API.
    /// </summary>
    public class UploadErrorResponse
    {
        [JsonApi("error", StringComparison.Ordinal)]
        public string Error;
    }
}
