using System;
using System.Collections.Generic;
using TelneMex.Audio;
using TelneMex.Presentations;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.Models.Presentations
{
    /// <summary>
    /// Library of presentation data.
    /// </summary>
    [Serializable]
    public class PresentationLibrary
    {
        /// <summary>
        /// Set of audio unique identifiers that are used in current presentation. 
        /// </summary>
        public readonly HashSet<string> IdentifierList = new HashSet<string>();

        /// <summary>
        ///     Adds a sound unique identifier to the library.
        /// </summary>
        /// <param name="uniqueIdentifier">Sound unique identifier to add</param>
        public void AddUniqueIdentifier([NotNull] string uniqueIdentifier)
        {
            if (!IdentifierList.Add(uniqueIdentifier))
                throw new ArgumentException(string.Format("Unique object '{0}' already in the list", uniqueIdentifier));
        }

        /// <summary>
        ///     Removes a sound unique identifier from the library.
        /// </summary>
        /// <param name="uniqueIdentifier">Sound unique identifier to remove</param>
        public void RemoveUniqueIdentifier(string uniqueIdentifier)
        {
            if (!IdentifierList.Remove(uniqueIdentifier))
                Debug.LogWarningFormat("Failed to remove item '{0}' 'cause there is no such item in the list.",
                    uniqueIdentifier);
        }
    }
}
