/*
 * Exposes editable reactive loudness and an event for when slider editing ends.
 */
using UniRx;


namespace TelneMex.Views.Track
{
    public interface ILoudnessEditor
    {
        ReactiveProperty<float>         Loudness            { get; }

        ReleaseSliderEvent              OnLoudnessEndEditEvent    { get; }
    }
}
