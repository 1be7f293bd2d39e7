using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TelneMex
{
    /// <summary>
    /// Class for handling presses of hotkeys (delete, ctrl+Z etc).
    /// </summary>
    public class HotKeysManager : MonoBehaviour
    {
        /// <summary>
        /// Event fired when Delete button is pressed
        /// </summary>
        public static UnityAction OnDeletePressed;

        /// <summary>
        /// Counter of hot keys disablings
        /// </summary>
        private static int _disablingCounter = 0;

        /// <summary>
        /// Change _disablingCounter. If isEnabled is true then _disablingCounter will be decremented. Otherwise _disablingCounter will be incremented. If _disablingCounter > 0 then manager will not process pressed keys.
        /// </summary>
        public static void SetEnabled(bool isEnabled)
        {
            if (isEnabled)
            {
                _disablingCounter--;
            }
            else
            {
                _disablingCounter++;
            }
        }

        private float _timeOfLastEvent;

        private void OnDestroy()
        {
            _disablingCounter = 0;
        }

        private void OnGUI()
        {
            if (_disablingCounter > 0)
            {
                return;
            }

            if (_timeOfLastEvent + Constants.HOT_KEY_TIME_DELAY < Time.time)
            {
                var currentEvent = Event.current;
                if (UndoRedo(currentEvent))
                {
                    return;
                }

                if(Delete(currentEvent))
                {
                    return;
                }
            }
        }

        private bool UndoRedo(Event currentEvent)
        {
            if (currentEvent.Equals(Event.KeyboardEvent("^#z")))
            {
                _timeOfLastEvent = Time.time;
                EventSystem.current.SetSelectedGameObject(gameObject, new BaseEventData(EventSystem.current));
                UndoController.Singleton.Redo();
                return true;
            }
            
            if (currentEvent.Equals(Event.KeyboardEvent("^z")))
            {
                _timeOfLastEvent = Time.time;
                EventSystem.current.SetSelectedGameObject(gameObject, new BaseEventData(EventSystem.current));
                UndoController.Singleton.Undo();
                return true;
            }

            return false;
        }

        private bool Delete(Event curEvent)
        {
            bool isHasTriggered = false;
            if (curEvent.Equals(Event.KeyboardEvent((KeyCode.Delete).ToString())) || curEvent.Equals(Event.KeyboardEvent((KeyCode.Backspace).ToString())))
            {
                OnDeletePressed?.Invoke();
                isHasTriggered = true;
            }

            return isHasTriggered;
        }
    }
}
