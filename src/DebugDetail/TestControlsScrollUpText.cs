/*
 * Debug controls, meant to be called from UI button and toggle events, that restyle every
 * scroll-up text element on every slide of the current SlidesManager collection at once. Each
 * public handler passes one changed value to one of two helpers and leaves the other arguments
 * null, so the helpers keep the element's current values for those. Text styling (color, size,
 * font style, text) goes through a copy of each element's first rich-text entry, while layout
 * settings (alignment, font, top and bottom offsets) are written on the element data itself. Both
 * helpers gather their targets again on each call.
 */
using System.Collections.Generic;
using System.Linq;
using TelneMex.Models.RichText;
using TelneMex.Models.ScrollUpText;
using TelneMex.SlideElements;
using TelneMex.UI.Slides;
using TelneMex.Views.ScrollUpText;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.DebugDetail
{
    public class TestControlsScrollUpText : MonoBehaviour
    {
        public InputField TextField;

        public void ApplyText()
        {
            ChangeRichTextData(null, null, null, TextField.text);
        }

        public void RedColor()
        {
            ChangeRichTextData(Color.red, null, null, null);
        }

        public void BlueColor()
        {
            ChangeRichTextData(Color.blue, null, null, null);
        }

        public void ChangeSize(int size)
        {
            ChangeRichTextData(null, size, null, null);
        }

        public void Bold()
        {
            ChangeRichTextData(null, null, FontStyle.Bold, null);
        }

        public void Italic()
        {
            ChangeRichTextData(null, null, FontStyle.Italic, null);
        }

        public void BoldItalic()
        {
            ChangeRichTextData(null, null, FontStyle.BoldAndItalic, null);
        }

        public void Normal()
        {
            ChangeRichTextData(null, null, FontStyle.Normal, null);
        }

        /// <summary>
        /// Copies the element's first styled text, overrides only the arguments that are not null,
        /// and replaces the whole StyledTextList with a one-item array holding that copy, so any
        /// further entries are dropped. For example, RedColor passes only a color, so the copy
        /// keeps its size, style and text and only TextColor becomes red.
        /// </summary>
        private void ChangeRichTextData(Color? color, int? size, FontStyle? style, [CanBeNull] string text)
        {
            var list = GetScrollUpTextDataList();
            foreach (var scrollUpTextElementData in list)
            {
                var richTextData = scrollUpTextElementData.StyledTextList.ToArray()[0] as RichTextData;
                
                var rd = new RichTextData(richTextData);
                
                rd.Size = size ?? rd.Size;
                rd.Style = style ?? rd.Style;
                rd.Text = text ?? rd.Text;
                rd.TextColor = color ?? rd.TextColor;

                scrollUpTextElementData.StyledTextList = new[]
                {
                    rd
                };
            }
        }

        public void Left()
        {
            ChangeElementData(TextAnchor.UpperLeft, null, null, null);
        }

        public void Middle()
        {
            ChangeElementData(TextAnchor.UpperCenter, null, null, null);
        }

        public void Right()
        {
            ChangeElementData(TextAnchor.UpperRight, null, null, null);
        }

        public void ComicSans()
        {
            // Takes the first registered font whose first name contains the given text and passes
            // that first name on as the element's font name.
            var font = FontManager.Singleton.ListOfFonts.FirstOrDefault(item => item.fontNames[0].Contains("Comic Sans"));
            ChangeElementData(null, font.fontNames[0], null, null);
        }

        public void Arial()
        {
            var font = FontManager.Singleton.ListOfFonts.FirstOrDefault(item => item.fontNames[0].Contains("Arial"));
            ChangeElementData(null, font.fontNames[0], null, null);
        }

        public void TopOffset(bool state)
        {
            ChangeElementData(null, null, state, null);
        }
        
        /// <summary>
        /// The toggle value is written to the element's UseOffsetFromBottom setting.
        /// </summary>
        public void PlayToEnd(bool state)
        {
            ChangeElementData(null, null, null, state);
        }

        /// <summary>
        /// Each nullable argument replaces the matching element setting only when it has a value,
        /// and null keeps the current one; playToEnd maps to UseOffsetFromBottom.
        /// </summary>
        private void ChangeElementData(TextAnchor? alignment, [CanBeNull] string fontName, bool? topOffset, bool?  playToEnd)
        {
            var list = GetScrollUpTextDataList();
            foreach (var scrollUpTextElementData in list)
            {
                scrollUpTextElementData.Alignment = alignment ?? scrollUpTextElementData.Alignment;
                scrollUpTextElementData.FontName = fontName ?? scrollUpTextElementData.FontName;
                scrollUpTextElementData.UseOffsetFromTop = topOffset ?? scrollUpTextElementData.UseOffsetFromTop;
                scrollUpTextElementData.UseOffsetFromBottom = playToEnd ?? scrollUpTextElementData.UseOffsetFromBottom;
            }
        }
        
        /// <summary>
        /// Walks every slide controller and each of its elements and keeps the data of those whose
        /// controller is a ScrollUpTextElementView; with no such elements the list comes back
        /// empty.
        /// </summary>
        private static IList<ScrollUpTextElementData> GetScrollUpTextDataList()
        {
            IList<ScrollUpTextElementData> list = new List<ScrollUpTextElementData>();
            var collection = SlidesManager.Instance.Collection;
            foreach (var slideController in collection.AllSlideControllers)
            {
                foreach (var slideElementController in slideController.ElementList)
                {
                    var scrollUpTextElementView = slideElementController as ScrollUpTextElementView;
                    if (scrollUpTextElementView == null)
                    {
                        continue;
                    }

                    list.Add(scrollUpTextElementView.Data as ScrollUpTextElementData);
                }
            }

            return list;
        }
    }
}
