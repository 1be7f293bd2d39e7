/*
 * Shows the text form of a progress value model in a label, such as a volume value formatted by
 * the model.
 */
using TelneMex.UI.FullScreenProgressbar;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Audio
{
    public class VolumePopup : MonoBehaviour
    {
        [SerializeField] private Text volumeLabel;

        internal void SetVolume([NotNull] IProgressValueModel value)
        {
            volumeLabel.text = value.StringValue;
        }
    }
}
