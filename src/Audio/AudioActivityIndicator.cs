/*
 * Shows or hides an activity indicator object. Awake makes this object the static Instance that
 * other code uses.
 */
using UnityEngine;

namespace TelneMex.Audio
{
    /// <summary>
    /// Shows that audio is being processed.
    /// </summary>
    public class AudioActivityIndicator : MonoBehaviour
    {
        public static AudioActivityIndicator Instance { get; private set; }

        [SerializeField] private GameObject _indicator;

        private void Awake()
        {
            Instance = this;
        }

        public void ShowHide(bool value)
        {
            _indicator.SetActive(value);
        }
    }
}
