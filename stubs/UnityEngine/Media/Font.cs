// Stand-in for the Unity engine's fonts and text measuring, headless: the stand-in OS reports the fonts
// a Windows desktop always has, nothing draws glyphs, and Font glyph metrics and TextGenerator measure
// with the shared TextMetrics (one width for every character of a size and style). Rich text tags are
// not measured.
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow
    }

    public enum VerticalWrapMode
    {
        Truncate,
        Overflow
    }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance;
        public int glyphWidth;
        public int glyphHeight;
        public int minX;
        public int maxX;
        public int minY;
        public int maxY;
    }

    public sealed class Font : Object
    {
        private static readonly string[] WindowsFonts =
        {
            "Arial", "Arial Black", "Arial Rounded MT Bold", "Bahnschrift", "Calibri", "Cambria", "Candara", "Comic Sans MS",
            "Consolas", "Constantia", "Corbel", "Courier New", "Franklin Gothic Medium", "Gabriola", "Georgia", "Impact",
            "Lucida Console", "Lucida Sans Unicode", "Microsoft Sans Serif", "Palatino Linotype", "Segoe Print",
            "Segoe Script", "Segoe UI", "Sylfaen", "Symbol", "Tahoma", "Times New Roman", "Trebuchet MS", "Verdana",
            "Webdings", "Wingdings"
        };

        private Font() { }

        public Font(string name)
        {
            this.name = name;
            fontNames = new[] { name };
        }

        public string[] fontNames { get; set; } = new string[0];

        public int fontSize { get; private set; }

        /// <summary>
        /// This stub always returns this fixed list, whatever the host system has installed, while
        /// Unity asks the operating system.
        /// </summary>
        public static string[] GetOSInstalledFontNames() => (string[])WindowsFonts.Clone();

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => CreateDynamicFontFromOSFont(new[] { fontname }, size);

        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) =>
            new Font(fontnames[0]) { fontNames = (string[])fontnames.Clone(), fontSize = size };

        /// <summary>
        /// This method does nothing in this stub; Unity adds the requested glyphs to the font
        /// texture, but here every glyph is measured on demand.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }

        /// <summary>Plain glyph metrics: every character is TextMetrics.CharWidth wide and the size high.</summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            // This always succeeds, for any character and size; Unity gives false for characters
            // that have not been requested into the font texture.
            if (size <= 0) size = fontSize;
            int w = Mathf.RoundToInt(TextMetrics.CharWidth(size, style));
            int descent = Mathf.RoundToInt(size * 0.2f);
            info = new CharacterInfo
            {
                index = ch, size = size, style = style, advance = w, glyphWidth = w, glyphHeight = size,
                minX = 0, maxX = w, minY = -descent, maxY = size - descent
            };
            return true;
        }
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public bool generateOutOfBounds;
    }

    public class TextGenerator
    {
        private static readonly Regex Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.Compiled);

        public int lineCount { get; private set; }

        public int characterCount { get; private set; }

        private static string Visible(string str, TextGenerationSettings settings) =>
            settings.richText ? Tags.Replace(str ?? "", "") : str ?? "";

        private static float Scale(TextGenerationSettings settings) => settings.scaleFactor > 0 ? settings.scaleFactor : 1f;

        private static int Size(TextGenerationSettings settings) =>
            Mathf.RoundToInt((settings.fontSize > 0 ? settings.fontSize : settings.font != null ? settings.font.fontSize : 14) * Scale(settings));

        /// <summary>Lays the text out (line breaks and wrapping at the extents' width); the counts follow.</summary>
        public bool Populate(string str, TextGenerationSettings settings)
        {
            var text = Visible(str, settings);
            float width = settings.horizontalOverflow == HorizontalWrapMode.Wrap ? settings.generationExtents.x : 0f;
            lineCount = TextMetrics.LineCount(text, Size(settings), settings.fontStyle, width);
            characterCount = text.Length + 1;
            return true;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings) =>
            TextMetrics.Width(Visible(str, settings), Size(settings), settings.fontStyle) / Scale(settings);

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            Populate(str, settings);
            float spacing = settings.lineSpacing > 0 ? settings.lineSpacing : 1f;
            return lineCount * TextMetrics.LineHeight(Size(settings), spacing) / Scale(settings);
        }
    }
}
