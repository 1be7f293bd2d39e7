// Stand-in for the engine's glyph metrics, headless: nothing draws glyphs, so every character of a font is
// measured with one simple width and line height; Text and TextGenerator share these numbers.
using System.Linq;

namespace UnityEngine
{
    internal static class TextMetrics
    {
        internal static float CharWidth(int fontSize, FontStyle style) =>
            fontSize * (style == FontStyle.Bold || style == FontStyle.BoldAndItalic ? 0.55f : 0.5f);

        internal static float LineHeight(int fontSize, float lineSpacing = 1f) => fontSize * 1.15f * lineSpacing;

        /// <summary>Lines after wrapping at <paramref name="width"/> (no wrapping when it is 0 or less).</summary>
        internal static int LineCount(string text, int fontSize, FontStyle style, float width)
        {
            int lines = 0;
            foreach (var line in (text ?? "").Split('\n'))
            {
                float w = line.Length * CharWidth(fontSize, style);
                lines += width > 0 ? System.Math.Max(1, Mathf.CeilToInt(w / width)) : 1;
            }
            return lines;
        }

        internal static float Width(string text, int fontSize, FontStyle style) =>
            (text ?? "").Split('\n').Max(l => l.Length) * CharWidth(fontSize, style);
    }
}
