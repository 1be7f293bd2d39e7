// SKELETON

namespace TelneMex.Wistia
{
    public class FileUploader
    {
    }
}
