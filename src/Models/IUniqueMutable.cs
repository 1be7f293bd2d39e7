/*
 * Writable unique identifier; T is invariant here because the setter also accepts T.
 */
namespace TelneMex.Models
{
    public interface IUniqueMutable<T> : IUnique<T>
    {
        new T UniqueIdentifier { get; set; }
    }
}
