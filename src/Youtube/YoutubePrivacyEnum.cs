/*
 * Three privacy settings: private, public and unlisted.
 */
namespace TelneMex.Youtube
{
    public enum YoutubePrivacyEnum
    {
        PRIVATE,
        PUBLIC,
        UNLISTED
    }
}
