/*
 * Read-only contract exposing an object's string name.
 */
namespace TelneMex.Models
{
    public interface INamed
    {
        string ObjectName { get; }
    }
}
