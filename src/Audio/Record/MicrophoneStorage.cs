/*
 * Keeps the chosen microphone name in PlayerPrefs under "microphoneName". The getter always
 * rereads the stored value into the cache. The setter writes and saves only when the new value
 * differs from the cached one.
 */
using UnityEngine;

namespace TelneMex.Audio.Record
{
    public class MicrophoneStorage
    {
        private string _currentMicrophoneName = string.Empty;

        public string CurrentMicrophoneName
        {
            get
            {
                _currentMicrophoneName = PlayerPrefs.GetString("microphoneName", string.Empty);
                return _currentMicrophoneName;
            }
            set
            {
                if (!_currentMicrophoneName.Equals(value))
                {
                    _currentMicrophoneName = value;
                    PlayerPrefs.SetString("microphoneName", _currentMicrophoneName);
                    PlayerPrefs.Save();
                }
            }
        }
    }
}
