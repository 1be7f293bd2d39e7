/*
 * Holds the text produced by a rich-text generator.
 */
namespace TelneMex.Models.RichText
{
    public interface IRichTextGeneratorResult
    {
        string      Text            { get; }
    }
}
