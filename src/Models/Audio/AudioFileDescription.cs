/*
 * Serializable audio file record: a name plus a unique identifier string.
 */
using System;
using JetBrains.Annotations;

namespace TelneMex.Models.Audio
{
    [Serializable]
    public class AudioFileDescription
    {
        public string Name;
        public string UniqueIdentifier;
    }
}
