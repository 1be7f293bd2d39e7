/*
 * Makes the duration writable by hiding the read-only base property.
 */
namespace TelneMex.Models
{
    public interface IContinuousMutable : IContinuous
    {
        new float Duration { get; set; }
    }
}
