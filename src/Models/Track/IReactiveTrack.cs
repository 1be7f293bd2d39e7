/*
 * Exposes a track's offset as an observable UniRx reactive float.
 */
using UniRx;

namespace TelneMex.Models.Track
{
    public interface IReactiveTrack
    {
        ReactiveProperty<float>         ReactiveOffset         { get; }
    }
}
