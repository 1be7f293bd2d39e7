/*
 * Opens the video search window and routes the string it returns to the caller's action.
 */
using System;
using TelneMex.Views;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

namespace TelneMex.ViewModels.PixabayVideo
{
    public class PixabayVideoSearchViewModel : MonoBehaviour
    {
        
        [SerializeField]
        private GameObject _pixabaySearchVideoWindow;

        public void OpenWindow([NotNull] Action<string> doAction)
        {
            // A new command is created on each open, so an action from an earlier call is not
            // subscribed to the command passed to the window.
            var command = new ReactiveCommand<string>();

            command.Subscribe(doAction);

            _pixabaySearchVideoWindow.GetComponent<ICommandReceiver>().SetCommand(command);
            _pixabaySearchVideoWindow.GetComponent<IWindowHidden>().ShowWindow();
        }
    }
}
