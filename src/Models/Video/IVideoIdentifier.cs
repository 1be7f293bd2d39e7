/*
 * Read-only contract exposing a string identifier for a video.
 */
namespace TelneMex.Models.Video
{
    public interface IVideoIdentifier
    {
        string         VideoIdentifier  { get; }
    }
}
