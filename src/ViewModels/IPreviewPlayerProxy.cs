/*
 * Holds an optional preview player and a non-null, editable list of playable components.
 */
using System.Collections.Generic;
using JetBrains.Annotations;


namespace TelneMex.ViewModels
{
    public interface IPreviewPlayerProxy
    {
        [CanBeNull] IPreviewPlayer          Player                  { get; set; }

        [NotNull]   IList<IPlayable>        PlayableComponents      { get; }
    }
}
