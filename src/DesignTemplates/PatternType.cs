/*
 * Names the kind of background each design template draws.
 */
namespace TelneMex.DesignTemplates
{
    public enum PatternType
    {
        Image,
        Solid,
        Gradient,
        Preset,
        Kinetic
    }
}
