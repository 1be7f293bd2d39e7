// The WorkingRegion scene's part for audio: managers, track list, microphone recording.
using UnityEngine;

namespace TelneMex.Player
{
    public static class WorkingRegionAudio
    {
        public static void Build(Transform root)
        {

        }
    }
}
