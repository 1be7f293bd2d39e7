/*
 * Holds the editor's AudioSource, read in Awake, and stops it on request. Awake also makes this
 * object the static Instance.
 */
using UnityEngine;

namespace TelneMex.Audio
{
    /// <summary>
    /// The editor's audio player.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class AudioController : MonoBehaviour
    {
        public static AudioController Instance { get; private set; }

        private AudioSource _audioSource;

        private void Awake()
        {
            Instance = this;
            _audioSource = GetComponent<AudioSource>();
        }

        public void StopAudio()
        {
            _audioSource.Stop();
        }
    }
}
