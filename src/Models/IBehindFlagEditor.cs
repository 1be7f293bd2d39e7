/*
 * Exposes the behind flag as an editable, observable UniRx reactive property.
 */
using UniRx;

namespace TelneMex.Models
{
    public interface IBehindFlagEditor
    {
        ReactiveProperty<bool> BehindFlag { get; }
    }
}
