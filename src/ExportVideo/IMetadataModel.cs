/*
 * Read-only contract exposing three metadata strings: title, description and comment.
 */
namespace TelneMex.ExportVideo
{
    public interface IMetadataModel
    {
        string Title { get; }
        string Description { get; }
        string Comment { get; }
    }
}
