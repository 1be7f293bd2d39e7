/*
 * Read-only description of a scroll-up text element: its identifier and a slide id, the text, the
 * font name, size, color, style and alignment, two flags for offsets from the top and bottom, and
 * a list of styled runs from the rich-text model.
 */
using System.Collections.Generic;
using UnityEngine;
using JetBrains.Annotations;
using TelneMex.SlideElements;
using TelneMex.Models.RichText;


namespace TelneMex.Models.ScrollUpText
{
    public interface IScrollUpTextElementData
    {
                    string                          UniqueIdentifier    { get; }

                    string                          Text                { get; }

                    string                          FontName            { get; }
                    int                             FontSize            { get; }
                    Color                           FontColor           { get; }
                    FontStyle                       Style               { get; }
                    TextAnchor                      Alignment           { get; }

                    bool                            UseOffsetFromTop    { get; }
                    bool                            UseOffsetFromBottom { get; }

                    string                          SlideId             { get; }

                    /// <summary>
                    /// Per-run styling as IRichTextData, kept apart from the single set of font
                    /// settings above.
                    /// </summary>
                    IEnumerable<IRichTextData>      StyledTextList      { get; }
    }
}
