/*
 * Read-only contract for one flag that reports whether something is behind.
 */
namespace TelneMex.Models
{
    public interface IBehind
    {
        bool IsBehind { get; }
    }
}
