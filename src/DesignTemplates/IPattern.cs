namespace TelneMex.DesignTemplates
{
    /// <summary>
    /// A slide background.
    /// </summary>
    public interface IPattern
    {
    }
}
