/*
 * Four corner anchors for placing a dashboard element.
 */
namespace TelneMex.UI.Dashboard
{
    public enum ElementAnchor
    {
        TopRight,
        TopLeft,
        BottomRight,
        BottomLeft
    }
}
