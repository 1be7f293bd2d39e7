// SKELETON

namespace TelneMex.Vimeo
{
    public class FileUploader
    {
    }
}
