/*
 * Unity calls Awake when this object loads, which turns both shared snapping flags off.
 */
using UnityEngine;

namespace TelneMex
{
    public class ConfigurationCleaner : MonoBehaviour
    {
        private void Awake()
        {
            Configuration.Snapping.IsGridSnappingEnabled = false;
            Configuration.Snapping.IsAudioSnappingEnabled = false;
        }
    }
}
