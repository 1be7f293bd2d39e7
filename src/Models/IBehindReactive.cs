/*
 * Exposes a reactive behind flag whose changes subscribers can observe.
 */
using UniRx;

namespace TelneMex.Models
{
    public interface IBehindReactive
    {
        ReactiveProperty<bool> ReactiveBehindFlag { get; }
    }
}
