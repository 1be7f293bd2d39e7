/*
 * Which media library screen is active: web login, web list or local list.
 */
namespace TelneMex.UI.MediaLibrary
{
    public enum MediaLibraryWindowState
    {
        WebLogin,
        WebList,
        LocalList
    }
}
