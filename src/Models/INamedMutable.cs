/*
 * Makes the object name writable by hiding the read-only base property.
 */
namespace TelneMex.Models
{
    public interface INamedMutable : INamed
    {
        new string ObjectName { get; set; }
    }
}
