// SKELETON
using TelneMex.ViewModels;
using UnityEngine;

namespace TelneMex.UI.TimelineBar
{
    public class PreviewPlayer : MonoBehaviour, IPreviewPlayer
    {
        public float CurrentTime
        {
            get => throw new System.NotImplementedException();
            set => throw new System.NotImplementedException();
        }

        public bool IsPlayedAndNotPaused => throw new System.NotImplementedException();

        public void Play() => throw new System.NotImplementedException();

        public void Pause() => throw new System.NotImplementedException();

        public void Stop() => throw new System.NotImplementedException();
    }
}
