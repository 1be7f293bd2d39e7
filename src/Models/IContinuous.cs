/*
 * Read-only contract for anything that has a float duration.
 */
namespace TelneMex.Models
{
    public interface IContinuous
    {
        float Duration { get; }
    }
}
