/*
 * Saves the current presentation, passing true to Save, whenever OnClick is called from its
 * button.
 */
using TelneMex.Presentations;
using UnityEngine;

namespace TelneMex.DebugDetail
{
    public class VideoTrackSavingTestController : MonoBehaviour
    {
        public void OnClick()
        {
            Presentation.Current.Save(true);
        }
    }
}
