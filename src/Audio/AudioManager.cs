/*
 * Stops all Svelto standard schedulers when the application quits.
 */
using Svelto.Tasks;
using UnityEngine;

namespace TelneMex.Audio
{
    public class AudioManager : MonoBehaviour
    {
        public const string DEFAULT_AUDIO_EXT = ".ogg";

        private void OnApplicationQuit()
        {
            StandardSchedulers.StopSchedulers();
        }
    }
}
