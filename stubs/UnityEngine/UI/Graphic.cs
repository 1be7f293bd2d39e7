// Stand-in for Unity's UI graphics (UnityEngine.UI Graphic, MaskableGraphic, Text, Image, RawImage),
// headless: they hold their values and draw nothing. Text measures itself with the shared TextMetrics.
namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic { }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool supportRichText = true;
        public float lineSpacing = 1f;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;
        public bool alignByGeometry;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        /// <summary>
        /// The font is ignored here: only text, size and style reach the measurement, whereas Unity
        /// measures with the font's glyphs.
        /// </summary>
        public float preferredWidth => TextMetrics.Width(text, fontSize, fontStyle);

        /// <summary>Wraps at the rect's width unless the horizontal overflow is Overflow.</summary>
        public float preferredHeight =>
            TextMetrics.LineCount(text, fontSize, fontStyle, horizontalOverflow == HorizontalWrapMode.Wrap ? rectTransform.rect.width : 0)
            * TextMetrics.LineHeight(fontSize, lineSpacing);

        /// <summary>
        /// scaleFactor is fixed at 1 here, unlike Unity's Text, which passes its pixelsPerUnit,
        /// taken from the canvas scale factor.
        /// </summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
        {
            font = font,
            color = color,
            fontSize = fontSize,
            lineSpacing = lineSpacing,
            richText = supportRichText,
            scaleFactor = 1f,
            fontStyle = fontStyle,
            textAnchor = alignment,
            alignByGeometry = alignByGeometry,
            resizeTextForBestFit = resizeTextForBestFit,
            resizeTextMinSize = resizeTextMinSize,
            resizeTextMaxSize = resizeTextMaxSize,
            updateBounds = false,
            verticalOverflow = verticalOverflow,
            horizontalOverflow = horizontalOverflow,
            generationExtents = extents,
            pivot = rectTransform.pivot,
            generateOutOfBounds = false
        };
    }
}
