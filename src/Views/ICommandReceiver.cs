/*
 * Accepts a UniRx reactive command with any parameter type.
 */
using UniRx;
using UnityEngine;


namespace TelneMex.Views
{
    public interface ICommandReceiver
    {
        void SetCommand<T>(ReactiveCommand<T> command);
    }
}
