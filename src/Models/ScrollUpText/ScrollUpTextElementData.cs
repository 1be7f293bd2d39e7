/*
 * Holds the settings of a scroll-up text slide element: its font, size, color, style, alignment,
 * two offset flags and a list of styled text runs. A new instance starts with one placeholder run
 * and a default font. Create then overwrites these defaults from a stored hashtable through
 * FromObject, attaches the slide id and transform, and registers the element with the storage
 * subscriber manager. The public setters report each real change through ObjectWasModified. ToJson
 * writes the same keys that FromObject reads, so data that has been saved can be loaded back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelneMex.Core.Data;
using TelneMex.EditingFrame;
using TelneMex.Models.RichText;
using TelneMex.Presentations;
using TelneMex.SlideElements;
using TelneMex.ViewModels.RichText;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.Models.ScrollUpText
{
    public class ScrollUpTextElementData : BaseSlideElement, IScrollUpTextElementData
    {
	    private const string _ID_PROPERTY_NAME = "ID";
	    private const string _FONT_NAME_PROPERTY_NAME = "FontName";
	    private const string _SIZE_PROPERTY_NAME = "Size";
	    private const string _COLOR_PROPERTY_NAME = "Color";
	    private const string _STYLE_PROPERTY_NAME = "Style";
	    private const string _ALIGNMENT_PROPERTY_NAME = "Alignment";
		private const string _START_FROM_BOTTOM_PROPERTY_NAME = "IsStartFromBottom";
		private const string _END_ON_TOP_PROPERTY_NAME = "IsEndOnTop";
		private const string _TEXT_LIST_PROPERTY_NAME = "TextList";
	    
	    private TransformData _transformData;
	    private string _slideId;
	    
	    private string _fontName;
	    private int _fontSize;
	    private Color _fontColor;
	    private FontStyle _style;
	    private TextAnchor _alignment;
		private bool _useOffsetFromTop;
		private bool _useOffsetFromBottom;
	    private IList<IRichTextData> _styledTextList;

	    private IRichTextGeneratorResult _richTextGeneratorResult;

	    public ScrollUpTextElementData()
	    {
		    // The presentation container supplies the default font name and text color that seed
		    // both the placeholder run and the element-wide settings.
		    var defFontAndColor = Presentation.Current.Container.Get<TextFontAndColor>();
		    
		    var text = new RichTextData
		    {
			    Text = "Double click to edit",
			    TextColor = defFontAndColor.TextColor,
			    Size = Constants.DEFAULT_FONT_SIZE,
			    Style = FontStyle.Normal
		    };

		    _styledTextList = new List<IRichTextData>
		    {
			    text,
		    };

		    // Fallback chain: the container's font is used if FontManager can load it, then a
		    // fixed rounded font, and otherwise plain Arial, which is taken without any check.
		    if (FontManager.Singleton.GetFont(defFontAndColor.FontName) != null)
		    {
			    _fontName = defFontAndColor.FontName;
		    }
		    else if (FontManager.Singleton.GetFont("Arial rounded MT Bold") != null)
		    {
			    _fontName = "Arial rounded MT Bold";
		    }
		    else
		    {
			    _fontName = "Arial";
		    }
		    
		    _fontSize = Constants.DEFAULT_FONT_SIZE;
		    _fontColor = defFontAndColor.TextColor;
		    _style = FontStyle.Normal;
		    _alignment = TextAnchor.UpperCenter;
		    
		    _useOffsetFromTop =  false;
		    _useOffsetFromBottom =  false;
	    }
	    
	    public ScrollUpTextElementData(ScrollUpTextElementData source) : base(source)
	    {
		    // The copy gets a new list, so adding or removing runs does not affect the source, but
		    // the IRichTextData items in it are the same objects.
		    _styledTextList =  new List<IRichTextData>(source._styledTextList);
		    _fontName = source._fontName;
		    _fontSize = source._fontSize;
		    _fontColor = source._fontColor;
		    _style = source._style;
		    _alignment = source._alignment;

		    _useOffsetFromTop =  source._useOffsetFromTop;
		    _useOffsetFromBottom =  source._useOffsetFromBottom;
		    
		    _slideId = source._slideId;
	    }

	    public string Text {
		    get {
			    // The generator runs again on every read, so the result always reflects the
			    // current list; the last result is kept in _richTextGeneratorResult.
			    _richTextGeneratorResult = RichTextHelper.Generator.GenerateText(_styledTextList);
			    return _richTextGeneratorResult.Text;
		    }
	    }

        public string FontName
        {
	        get { return _fontName; }
	        set
	        {
		        // A null value or the name already set is ignored, so no modification notice is
		        // sent for it.
		        if (value == null || string.Equals(_fontName, value))
		        {
			        return;
		        }
		        
		        _fontName = value;
		        
		        Configuration.MainStorage.SubscriberManager.ObjectWasModified(this, UniqueIdentifier, this, typeof(ScrollUpTextElementData));
	        }
        }

        public int FontSize=> _fontSize;

        public Color FontColor => _fontColor;

        public FontStyle Style => _style;

        public TextAnchor Alignment
        {
	        get { return _alignment; }
	        set
	        {
		        // Equality is checked before the range check, so assigning the current value never
		        // throws.
		        if (_alignment == value)
		        {
			        return;
		        }

		        // Only the three Upper anchors are accepted; for example, MiddleCenter throws and
		        // the stored value stays unchanged.
		        if (value != TextAnchor.UpperLeft && value != TextAnchor.UpperCenter && value != TextAnchor.UpperRight)
		        {
			        throw new ArgumentOutOfRangeException(string.Format("Text alignment values can be only TextAnchor.UpperLeft, TextAnchor.UpperCenter, TextAnchor.UpperRight. {0} is not supported.", value.ToString()));
		        }
		        
		        _alignment = value;
		        
		        Configuration.MainStorage.SubscriberManager.ObjectWasModified(this, UniqueIdentifier, this, typeof(ScrollUpTextElementData));
	        }
        }

        public bool UseOffsetFromTop
        {
	        get => _useOffsetFromTop;
	        set
	        {
		        if (_useOffsetFromTop == value)
		        {
			        return;
		        }
		        
		        _useOffsetFromTop = value;
		        
		        Configuration.MainStorage.SubscriberManager.ObjectWasModified(this, UniqueIdentifier, this, typeof(ScrollUpTextElementData));
	        }
        }
        
        public bool UseOffsetFromBottom
        {
	        get => _useOffsetFromBottom;
	        set
	        {
		        if (_useOffsetFromBottom == value)
		        {
			        return;
		        }
		        
		        _useOffsetFromBottom = value;
		        
		        Configuration.MainStorage.SubscriberManager.ObjectWasModified(this, UniqueIdentifier, this, typeof(ScrollUpTextElementData));
	        }
        }
        
        public override SlideElementType Type
        {
            get {
                return SlideElementType.ScrollUpText;
                }
        }

        public TransformData ElementTransformData
        {
	        get { return _transformData; }
	        set {
		        _transformData = value;
	        }
        }
        public string SlideId
        {
	        get { return _slideId; }
        }

        public IEnumerable<IRichTextData> StyledTextList
        {
	        get { return _styledTextList; }
	        set
	        {
		        _styledTextList = new List<IRichTextData>(value);

		        Configuration.MainStorage.SubscriberManager.ObjectWasModified(this, UniqueIdentifier, this, typeof(ScrollUpTextElementData));
	        }
        }

        public override Hashtable ToJson()
        {
	        Hashtable properties = base.ToJson();
	        properties.Add(_FONT_NAME_PROPERTY_NAME, _fontName);
	        // The size is stored as a long because FromObject reads it back with "as long?"; an
	        // int in the table would load as 0.
	        properties.Add(_SIZE_PROPERTY_NAME, (long)_fontSize);
	        // The color is written as RGBA hex without a leading '#', and FromObject adds the '#'
	        // again before parsing.
	        properties.Add(_COLOR_PROPERTY_NAME, ColorUtility.ToHtmlStringRGBA(_fontColor));
	        properties.Add(_STYLE_PROPERTY_NAME, _style.ToString());
	        properties.Add(_ALIGNMENT_PROPERTY_NAME, _alignment.ToString());
	        // Each flag is read back in FromObject from the same key it is written under, so a
	        // round trip keeps both values.
	        properties.Add(_START_FROM_BOTTOM_PROPERTY_NAME, _useOffsetFromTop);
	        properties.Add(_END_ON_TOP_PROPERTY_NAME, _useOffsetFromBottom);
	        
	        Hashtable[] textData =  new Hashtable[_styledTextList.Count];
	        for (int i = 0; i < _styledTextList.Count; i++)
	        {
		        // The cast assumes each run serializes to a Hashtable; any other type throws
		        // InvalidCastException.
		        textData[i] = (Hashtable)_styledTextList[i].Serialize();
	        }

	        properties.Add(_TEXT_LIST_PROPERTY_NAME, textData);

	        return properties;
        }

        private void FromObject(IDictionary value)
        {

	        // A null table leaves every constructor default in place, including the placeholder
	        // run.
	        if (value == null)
	        {
		        return;
	        }

	        // The ID key is required here: if it is missing, ToString on null throws.
	        UniqueIdentifier = value[_ID_PROPERTY_NAME].ToString();

	        _fontName = value[_FONT_NAME_PROPERTY_NAME] as string;
	        // A size that is missing or not a boxed long becomes 0.
	        _fontSize = (int)(value[_SIZE_PROPERTY_NAME] as long? ?? 0);

	        string propertyValue = value[_COLOR_PROPERTY_NAME] as string;
	        ColorUtility.TryParseHtmlString("#" + propertyValue, out _fontColor);
	        
	        propertyValue = value[_STYLE_PROPERTY_NAME] as string;
	        // Enum.Parse throws when the key is missing or the name is not a member of the enum,
	        // and the alignment below works the same way. Fields assigned before that point keep
	        // their new values.
	        _style = (FontStyle)Enum.Parse(typeof(FontStyle), propertyValue);
	        
	        propertyValue = value[_ALIGNMENT_PROPERTY_NAME] as string;
	        _alignment = (TextAnchor)Enum.Parse(typeof(TextAnchor), propertyValue);

			// These unboxing casts throw if a key is missing or is not a bool.
			_useOffsetFromTop = (bool)value[_START_FROM_BOTTOM_PROPERTY_NAME];
			_useOffsetFromBottom = (bool)value[_END_ON_TOP_PROPERTY_NAME];

			// The placeholder run from the constructor is removed, so the loaded list holds only
			// the stored runs.
			_styledTextList.Clear ();

			Hashtable[] textDataArray = value [_TEXT_LIST_PROPERTY_NAME] as Hashtable[];

			// A Hashtable[] is the shape ToJson produces and is used directly.
			if (textDataArray != null) {
				foreach (Hashtable textData in textDataArray) {
					_styledTextList.Add (new RichTextData (textData));
				}

				return;
			}

			// Otherwise the list is expected as an IList of Dictionary<string, object>, and each
			// item is copied into a Hashtable for RichTextData. A missing key gives null, and the
			// foreach over it throws.
			IList textList = (IList) value [_TEXT_LIST_PROPERTY_NAME];

			foreach (var hashtable in textList) {
				Dictionary<string, object> textData = (Dictionary<string, object>) hashtable;
				_styledTextList.Add (new RichTextData (new Hashtable (textData)));
			}
        }

        public static ScrollUpTextElementData Create([NotNull] string slideId, [CanBeNull] Hashtable elementDataHash, [CanBeNull] TransformData transformData)
        {
            // FromObject assigns fields directly rather than through the setters, so loading sends
            // no modification notices.
            var result = new ScrollUpTextElementData();
            
            result.FromObject(elementDataHash);
            result._slideId = slideId;
            result._transformData = transformData;

            // The element is announced only after its id, slide id and transform are all set.
            Configuration.MainStorage.SubscriberManager.ObjectWasAdded(result, result.UniqueIdentifier, result, typeof(ScrollUpTextElementData));

            return result;
        }
    }
}
