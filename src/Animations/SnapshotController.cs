// SKELETON
using System.Collections.Generic;
using UnityEngine;

namespace TelneMex.Animations
{
    public class SnapshotController : MonoBehaviour
    {
        public static SnapshotController Instance { get; private set; }

        public IList<OptionItem> AnimationSettingsList => throw new System.NotImplementedException();

        public void SetVisible(bool value) => throw new System.NotImplementedException();

        public void PlayAnimation(AnimationClip clip, Texture2D from, Texture2D to) => throw new System.NotImplementedException();

        public void GoToTime(float time, bool isNormalized) => throw new System.NotImplementedException();
    }
}
