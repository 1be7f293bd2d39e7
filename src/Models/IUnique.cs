/*
 * Exposes a unique identifier of any type; because T is covariant, IUnique<string> converts to
 * IUnique<object>.
 */
namespace TelneMex.Models
{
    public interface IUnique<out T>
    {
        T UniqueIdentifier { get; }
    }
}
