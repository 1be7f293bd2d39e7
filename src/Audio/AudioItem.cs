using System;
using TelneMex.Models.Audio;
using UnityEngine;

namespace TelneMex.Audio
{
    /// <summary>
    /// A loaded audio file: its description, where it was read from and its clip.
    /// </summary>
    public struct AudioItem
    {
        public AudioFileDescription AudioDescription;
        public Uri Path;
        public AudioClip Clip;
    }
}
