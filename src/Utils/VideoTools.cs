/*
 * Tells from a pixel-format name whether it carries alpha by matching prefixes from a fixed list.
 */
namespace TelneMex.Utils
{
    public static class VideoTools
    {
        private static readonly string[] AlphaFormats =
        {
            "rgba", "argb", "bgra", "abgr", "ya8", "ya16", "yuva420p", "yuva422p", "yuva444p", "gbrap"
        };

        /// <summary>
        /// Whether ffprobe's pix_fmt name is a format with an alpha channel.
        /// </summary>
        public static bool IsPixelFormatSupportedAlpha(string pixelFormat)
        {
            if (string.IsNullOrEmpty(pixelFormat))
            {
                return false;
            }
            foreach (var format in AlphaFormats)
            {
                // Because this is a prefix match, variants count: "rgba64le" matches "rgba" and
                // "yuva444p10le" matches "yuva444p", while "rgb24" matches nothing.
                if (pixelFormat.StartsWith(format))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
