/*
 * Holds the stored data of a text element and its table form. A new element takes its font and
 * colour from the current presentation's TextFontAndColor record, so Presentation.Current must be
 * set. The table constructor first runs that default constructor and then overwrites the fields
 * from the table. ToJson writes enums by name and the colour as an RGBA hex string without '#',
 * which is the form the table constructor reads back.
 */
using System;
using System.Collections;
using TelneMex.Core.Data;
using TelneMex.Presentations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.SlideElements.Datas
{
    /// <summary>
    /// The stored data of a text on a slide.
    /// </summary>
    public class TextElementData : BaseSlideElement
    {
        /// <summary>
        /// Field initializers run before this body, so only FontName and FontColor come from the
        /// presentation; the other fields keep their defaults.
        /// </summary>
        public TextElementData()
        {
            var fontAndColor = Presentation.Current.Container.Get<TextFontAndColor>();
            FontName = fontAndColor.FontName;
            FontColor = fontAndColor.TextColor;
        }

        /// <summary>
        /// Chaining to this() means reading a table also needs Presentation.Current.
        /// </summary>
        public TextElementData(IDictionary value) : this()
        {
            UniqueIdentifier = (string) value[ID_PROPERTY_NAME];
            Text = (string) value["Text"];
            // TextFx uses 'as', so a missing or non-string value becomes null. The casts on the
            // other keys throw on a value of another type.
            TextFx = value["TextFx"] as string;
            FontName = (string) value["FontName"];
            // Convert accepts any boxed numeric type a JSON reader may produce, such as a long or
            // a double.
            FontSize = Convert.ToInt32(value["FontSize"]);
            CharacterLimit = Convert.ToInt32(value["CharacterLimit"]);
            // Enum.Parse throws on a name the enum does not have, so an unknown Style stops the
            // whole read.
            Style = (FontStyle) Enum.Parse(typeof(FontStyle), (string) value["Style"]);
            Alignment = (TextAnchor) Enum.Parse(typeof(TextAnchor), (string) value["Alignment"]);
            MultiLine = (InputField.LineType) Enum.Parse(typeof(InputField.LineType), (string) value["MultiLine"]);
            MarkerType = (ListMarkerType) Enum.Parse(typeof(ListMarkerType), (string) value["MarkerType"]);
            // The stored hex has no '#', so it is added here; white is stored as FFFFFFFF and read
            // as #FFFFFFFF. The out value replaces FontColor whether or not parsing succeeds.
            ColorUtility.TryParseHtmlString("#" + value["FontColor"], out var color);
            FontColor = color;
        }

        public override SlideElementType Type => SlideElementType.Text;

        public string FontName;
        public string Text = "Double click to edit";
        public string TextFx;
        public int FontSize = Constants.DEFAULT_FONT_SIZE;
        public int CharacterLimit;
        public FontStyle Style = Constants.DEFAULT_FONT_STYLE;
        public Color FontColor;
        public TextAnchor Alignment = Constants.DEFAULT_TEXT_ALIGMENT;
        public InputField.LineType MultiLine = InputField.LineType.MultiLineNewline;
        public ListMarkerType MarkerType;

        public override Hashtable ToJson()
        {
            var result = base.ToJson();
            result.Add("Text", Text);
            result.Add("TextFx", TextFx);
            result.Add("FontName", FontName);
            result.Add("FontSize", FontSize);
            result.Add("CharacterLimit", CharacterLimit);
            result.Add("Style", Style.ToString());
            result.Add("Alignment", Alignment.ToString());
            result.Add("MultiLine", MultiLine.ToString());
            result.Add("MarkerType", MarkerType.ToString());
            result.Add("FontColor", ColorUtility.ToHtmlStringRGBA(FontColor));
            return result;
        }
    }
}
