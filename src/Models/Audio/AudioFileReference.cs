/*
 * Audio file description extended with a reference count stored as a long.
 */
using System;

namespace TelneMex.Models.Audio
{
    [Serializable]
    public class AudioFileReference : AudioFileDescription
    {
        public long ReferenceCount;
    }
}
