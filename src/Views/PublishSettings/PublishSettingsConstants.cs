/*
 * Shared publish values: a key name for the last publish path, the default quality and a limit on
 * folder path length.
 */
using JetBrains.Annotations;


namespace TelneMex.Views.PublishSettings
{
    public static class PublishSettingsConstants
    {
        public const string LAST_PUBLISH_PATH_KEY       = "LastPublishPath";

        public const int    QUALITY_DEFAULT_VALUE       = 23;

        public const int    MAX_FOLDER_PATH_LENGTH      = 50;
    }
}
