/*
 * Adds a setter to the behind flag by hiding the read-only property.
 */
namespace TelneMex.Models
{
    public interface IBehindMutable : IBehind
    {
        new bool IsBehind { get; set; }
    }
}
