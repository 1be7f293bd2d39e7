/*
 * Declares an empty class with no fields or behavior.
 */
namespace TelneMex.UI.Slides
{
    public class BulkStatus
    {
    }
}
