using System;

namespace TelneMex.Models
{
    /// <summary>
    /// Tells the uploaders that the user cancelled the upload.
    /// </summary>
    public class UploadCancelingException : Exception
    {
    }
}
