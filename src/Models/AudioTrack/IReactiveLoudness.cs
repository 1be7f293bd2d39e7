/*
 * Exposes loudness as a UniRx reactive property, so changes can be observed.
 */
using UniRx;

namespace TelneMex.Models.AudioTrack
{
    public interface IReactiveLoudness
    {
        ReactiveProperty<float> ReactiveLoudness { get; }
    }
}
