using UnityEngine;

namespace TelneMex.Utils.Text
{
    public static class TextUtils
    {
        private static readonly TextGenerator Generator = new TextGenerator();

        /// <summary>
        /// The width of the widest glyph of the font at that size and style.
        /// </summary>
        public static int GetMaxCharacterWidth(string fontName, int fontSize, FontStyle style)
        {
            var font = FontManager.Singleton.GetFont(fontName);
            int max = 0;
            for (char ch = ' '; ch < 127; ch++)
            {
                max = Mathf.Max(max, GetGlyphSize(font, ch, fontSize, style).Width);
            }
            return max;
        }

        public static TextGenerator GetGenerator()
        {
            return Generator;
        }

        public static GliphSize GetGlyphSize(Font font, char character, int fontSize, FontStyle style)
        {
            font.RequestCharactersInTexture(character.ToString(), fontSize, style);
            font.GetCharacterInfo(character, out var info, fontSize, style);
            return new GliphSize { Width = info.advance, Height = info.glyphHeight };
        }

        /// <summary>
        /// The text cut to at most <paramref name="maxLength"/> characters, ending with an ellipsis when cut.
        /// </summary>
        public static string GetShortFormatText(string text, int maxLength)
        {
            if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
            {
                return text;
            }
            return text.Substring(0, maxLength - Constants.ELLIPSIS.Length) + Constants.ELLIPSIS;
        }
    }
}
