using System.Collections.Generic;
using TelneMex.Models.Track;

namespace TelneMex.ViewModels
{
    /// <summary>
    /// A component whose audio goes into the exported soundtrack: (file path, track) pairs.
    /// </summary>
    public interface IContainAudio
    {
        IEnumerable<KeyValuePair<string, ITrack>> GetAudio();
    }
}
