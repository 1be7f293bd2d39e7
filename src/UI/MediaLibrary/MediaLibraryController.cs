// SKELETON
using TelneMex.Utils.WindowManager;

namespace TelneMex.UI.MediaLibrary
{
    public class MediaLibraryController : UiWindow
    {
        public static MediaLibraryController Instance { get; private set; }
    }
}
