/*
 * Contract for showing and hiding a window.
 */
namespace TelneMex.Views
{
    public interface IWindowHidden
    {
        void ShowWindow ();
        void HideWindow ();
    }
}
