/*
 * Constant version parameters written as key=value pairs; PublicAPI marks them as intentionally
 * exposed even when nothing references them.
 */
using JetBrains.Annotations;


namespace TelneMex.Vimeo.Constants
{
    internal static class ApiVersions
    {
        [PublicAPI]
        public const string v2_0 = "version=2.0";

        [PublicAPI]
        public const string v2_5 = "version=2.5";

        [PublicAPI]
        public const string v3_0 = "version=3.0";

        [PublicAPI]
        public const string v3_2 = "version=3.2";

        [PublicAPI]
        public const string v3_4 = "version=3.4";
    }
}
