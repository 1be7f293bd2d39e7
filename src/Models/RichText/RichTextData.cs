using System;
using System.Collections;

using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Assertions;

namespace TelneMex.Models.RichText
{
    /// <summary>
    ///     A data container that defines the rich text unit properties. <c>Unit</c> here means a set of same-styled
    ///     chunks of text.
    /// </summary>
    [Serializable]
    public class RichTextData
        : IRichTextData
    {
        /// <summary>
        ///     Serializer string representing <see cref="IRichTextData.Size"/>.
        /// </summary>
        private const string _SIZE_PROPERTY_NAME = "SIZE";

        /// <summary>
        ///     Serializer string representing <see cref="IRichTextData.TextColor"/>.
        /// </summary>
        private const string _COLOR_PROPERTY_NAME = "COLOR";

		/// <summary>
		///     Serializer string representing <see cref="IRichTextData.Style"/>.
		/// </summary>
		private const string _STYLE_PROPERTY_NAME = "STYLE";

        /// <summary>
        ///     Serializer string representing <see cref="IRichTextData.Text"/>.
        /// </summary>
        private const string _TEXT_PROPERTY_NAME = "TEXT";

        /// <summary> The rich text. </summary>
        string _text;

        /// <summary>
        ///     The text size.
        /// </summary>
        private int _size;

        /// <summary>
        ///     The text color.
        /// </summary>
        private Color _textColor;

        /// <summary>
        ///     The style.
        /// </summary>
        private FontStyle _style;

        /// <summary>
        ///     Default ctor. Inits the default values.
        /// </summary>
        public RichTextData()
        {
            _textColor = Color.black;
            _size = Constants.DEFAULT_FONT_SIZE;
            _style = FontStyle.Normal;
            _text = string.Empty;
        }

        /// <summary>
        ///     Copy ctor.
        /// </summary>
        /// <param name="source">Source datam to copy from.</param>
        public RichTextData([NotNull] RichTextData source)
        {
            _textColor = source._textColor;
            _size = source._size;
            _style = source._style;
            _text = source._text;
        }

        /// <summary>
        ///     A deserialization ctor.
        /// </summary>
        /// <param name="value">A data to construct from.</param>
        public RichTextData([NotNull] IEnumerable value)
        {
            Deserialize(value);
        }

        /// <summary>
        /// A rich text content with tags in case of several parts of text.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        ///     Text size.
        /// </summary>
        public int Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>
        ///     Text color.
        /// </summary>
        public Color TextColor
        {
            get { return _textColor; }
            set { _textColor = value; }
        }

        /// <summary>
        ///     Text style.
        /// </summary>
        public FontStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }

        /// <summary>
        ///     Serializes the instance to the IDictionaty container.
        /// </summary>
        /// <returns>Serialized value.</returns>
        public object Serialize()
        {
            return ToJson();
        }

        /// <summary>
        ///     Deserializes the element from the IEnumerable container.
        /// </summary>
        /// <param name="data">Source value.</param>
        public void Deserialize(IEnumerable data)
        {
            FromObject((IDictionary)data);
        }

        /// <summary>
        ///     Serializes the class instance to <see cref="Hashtable"/>> container.
        /// </summary>
        /// <returns>Produced containter.</returns>
        Hashtable ToJson()
        {
            return new Hashtable
            {
                { _SIZE_PROPERTY_NAME, (long)_size },
                { _COLOR_PROPERTY_NAME, ColorUtility.ToHtmlStringRGBA(_textColor) },
                { _STYLE_PROPERTY_NAME, _style.ToString() },
                { _TEXT_PROPERTY_NAME, Text }
            };
        }

        /// <summary>
        ///     Deserializes the instance from the <see cref="IDictionary"/>> container.
        /// </summary>
        /// <param name="value">A container containing instance information.</param>
        void FromObject(IDictionary value)
        {
            if (null == value)
                return;

            _size = (int)(value[_SIZE_PROPERTY_NAME] as long? ?? 0);

            var colorValue = value[_COLOR_PROPERTY_NAME] as string;
            ColorUtility.TryParseHtmlString("#" + colorValue, out _textColor);

            var styleValue = value[_STYLE_PROPERTY_NAME] as string;
            _style = (FontStyle) Enum.Parse(typeof (FontStyle), styleValue);

            _text = value[_TEXT_PROPERTY_NAME] as string;
        }
    }
}
