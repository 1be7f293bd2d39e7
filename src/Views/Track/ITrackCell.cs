/*
 * Exposes its track through a non-null reactive property.
 */
using UniRx;
using JetBrains.Annotations;
using TelneMex.Models.Track;

namespace TelneMex.Views.Track
{
    public interface ITrackCell
    {
        [NotNull]
        ReactiveProperty<ITrack>    ReactiveTrack { get; }
    }
}
