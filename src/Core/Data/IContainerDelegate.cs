namespace TelneMex.Core.Data
{
    /// <summary>
    /// The delegate a container keeps for its owner.
    /// </summary>
    public interface IContainerDelegate
    {
    }
}
