namespace TelneMex.Settings
{
    /// <summary>
    /// A component the editor may hide that the export shows.
    /// </summary>
    public interface IVisibleInEditTimelineMode
    {
        bool IsVisible();

        void Show();

        void Hide();
    }
}
