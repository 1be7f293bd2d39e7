using System;
using UniRx;

namespace TelneMex.Settings
{
    /// <summary>
    /// A component that must seek before a frame at that time is rendered.
    /// </summary>
    public interface ICanPrepareForTime
    {
        IObservable<Unit> Prepare(float seconds);
    }
}
