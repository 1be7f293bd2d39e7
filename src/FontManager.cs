using System.Collections.Generic;
using Ionic.Zlib;
using Ionic.Zip;
using System;
using System.Diagnostics;
using UnityEngine.Assertions;
using Debug = UnityEngine.Debug;

using UnityEngine;
using TelneMex.Utils;

namespace TelneMex
{
    /// <summary>
    /// Manager for the text tool
    /// </summary>
    public class FontManager
    {
        #region VARIABLES & CONSTANTS

        /// <summary>
        /// Index of default font size in list of font sizes ArrayOfFontSizes. Default size of font wiil be ArrayOfFontSizes[INDEX_OF_DEDAULT_FONT_SIZE] 
        /// </summary>
        public const int INDEX_OF_DEFAULT_FONT_SIZE = 17;

        /// <summary>
        /// Name of the Arial font - this font will never be removed
        /// </summary>
        public const string NAME_OF_ALWAYS_AVAILABLE_FONT = "Arial";

        /// <summary>
        /// Default font name
        /// </summary>
        public const string NAME_OF_DEFAULT_FONT = "Arial rounded MT Bold";

        /// <summary>
        /// Standard font
        /// </summary>
        private Font _standartFont;

        /// <summary>
        /// Default array of font sizes
        /// </summary>
        private readonly int[] _fontSizes = new[] { 8, 10, 12, 14, 16, 18, 20, 24, 28, 32, 36, 40, 46, 52, 58, 64, 70, 82, 100, 120, 160, 200 };

        /// <summary>
        /// List of currently installed fonts
        /// </summary>
        private readonly List<Font> _listOfFonts = new List<Font>();

        #endregion

        /// <summary>
        /// List of cuurently used text sizes
        /// </summary>
        private List<int> _fontSize = new List<int>();

        /// <summary>
        /// Standard FontManager constructor
        /// </summary>
        private FontManager()
        {
            TaskUtil.RunInMainThread(() =>
            {
                CreateFontSizeList();
                CreateFontsList();
            });
        }

        /// <summary>
        /// Singleton object for easy access from all classes
        /// </summary>
        private static readonly FontManager _singletonInstance = new FontManager();

        /// <summary>
        /// Singleton object for easy access from all classes
        /// </summary>
        public static FontManager Singleton => _singletonInstance;

        /// <summary>
        /// Getter for _listOfFonts
        /// </summary>
        /// <returns>Returns list of all fonts installed in the OS</returns>
        public List<Font> ListOfFonts => _listOfFonts;
        
        /// <summary>
        /// Returns list of font sizes.
        /// </summary>
        public List<int> FontSize => _fontSize;
        
        /// <summary>
        /// Fills the _fontSize list from the default font size array.
        /// </summary>       
        private void CreateFontSizeList()
        {
            _fontSize = new List<int>(_fontSizes);
        }                        

        /// <summary>
        /// Creates a list of all available fonts.
        /// </summary>
        private void CreateFontsList()
        {
            var names = Font.GetOSInstalledFontNames();
            
            foreach (var fontName in names)
            {
                var font = Font.CreateDynamicFontFromOSFont(fontName, 24);
                if (font.name.Equals(NAME_OF_ALWAYS_AVAILABLE_FONT))
                {
                    _standartFont = font;
                }

                _listOfFonts.Add(font);
            }
        }
        
        /// <summary>
        /// Returns Font from list of fonts. If not found returns standart font.
        /// </summary>
        /// <param name="fontName">Font name</param>
        /// <returns>Returns Font</returns>
        public Font GetFont(string fontName)
        {
            return _listOfFonts.Find(item => string.Compare(item.name, fontName, StringComparison.OrdinalIgnoreCase) == 0) ?? _standartFont;
        }        
    }
}
