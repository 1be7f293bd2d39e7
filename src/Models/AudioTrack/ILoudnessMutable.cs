/*
 * Adds a setter to loudness by hiding the read-only base property.
 */
namespace TelneMex.Models.AudioTrack
{
    public interface ILoudnessMutable : ILoudness
    {
        new float Loudness      { get; set; }
    }
}
