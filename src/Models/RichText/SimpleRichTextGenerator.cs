using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Models.RichText
{
    /// <summary>
    ///     Simple rich text generator. This one will generate rich text using single fragment of rich text data.
    ///     This generator produces rich text that contrains only one rich text unit, so the text properties
    ///     do not change during the string.
    /// </summary>
    public class SimpleRichTextGenerator
        : IRichTextGenerator
          , IRichTextParser
          , IRichTextCaretSupport
    {
        /// <inheritdoc />
        public IRichTextGeneratorResult GenerateText(IEnumerable<IRichTextData> dataList)
        {
            // Using only first item from the list while it should contain only one item.
            var data = dataList.ToArray()[0];

            // Generate rich text tag chunks.
            var rtBeginTag = GetBeginTag(data);
            var rtEndTag = GetEndTag(data);

            // Form the generation result using the chunks from described above and text from the data.
            return new SimpleRichTextGeneratorResult { BeginTagLength = rtBeginTag.Length, EndTagLength = rtEndTag.Length, Text = rtBeginTag + data.Text + rtEndTag, BaseData = data };
        }

        /// <summary>
        ///     Produces rich text tags ending.
        /// </summary>
        /// <param name="data">Tag settings.</param>
        /// <returns>Tag ending.</returns>
        static string GetEndTag(IRichTextData data)
        {
            var rtEndTag = string.Empty;

            if (FontStyle.Bold == data.Style || FontStyle.BoldAndItalic == data.Style)
                rtEndTag += "</b>";

            if (FontStyle.Italic == data.Style || FontStyle.BoldAndItalic == data.Style)
                rtEndTag += "</i>";

            rtEndTag += "</size></color>";
            return rtEndTag;
        }

        /// <summary>
        ///     Produces rich text tags beggining.
        /// </summary>
        /// <param name="data">Tag settings.</param>
        /// <returns>Tag beginning</returns>
        static string GetBeginTag(IRichTextData data)
        {
            var rtBeginTag = string.Empty;

            rtBeginTag += string.Format("<color=#{0}>", ColorUtility.ToHtmlStringRGBA(data.TextColor));
            rtBeginTag += string.Format("<size={0}>", data.Size);

            if (FontStyle.Italic == data.Style || FontStyle.BoldAndItalic == data.Style)
                rtBeginTag += "<i>";
            if (FontStyle.Bold == data.Style || FontStyle.BoldAndItalic == data.Style)
                rtBeginTag += "<b>";

            return rtBeginTag;
        }

        #region IRichTextParser members

        /// <inheritdoc />
        public IEnumerable<IRichTextData> Parse(IRichTextGeneratorResult generatorResult, string richText)
        {
            // Convert generation result to an appropriate datasource.
            var generationResult = (SimpleRichTextGeneratorResult)generatorResult;

            // Calculate tag info and actual runtime text:
            var tagsLength = generationResult.BeginTagLength + generationResult.EndTagLength;
            var sourceStringLength = richText.Length - tagsLength;

            // Produce text
            string stringText = sourceStringLength > 0
                                    ? richText.Substring(generationResult.BeginTagLength, sourceStringLength)
                                    : string.Empty;

            // Create dataITem from the tag info.
            var result = new RichTextData 
            {
                Size = generationResult.BaseData.Size,
                Style = generationResult.BaseData.Style,
                TextColor = generationResult.BaseData.TextColor,
                Text = stringText
            };

            // Since actual data only being used for commit and calcelling actions and IRichTextData carries actual data 
            // after the commit, I can use any rich text data I'd like from perspective of 
            // the parser. I'll just use base data as discribed in the task.

            return new [] {result};
        }

        #endregion // IRichTextParser members

        #region IRichTextCaretSupport members

        /// <inheritdoc />
        public void UpdateCaret(InputField inputField, IRichTextGeneratorResult generatorResult)
        {
            inputField.selectionAnchorPosition = ClampCaretPosition(inputField.selectionAnchorPosition, generatorResult);
            inputField.selectionFocusPosition = ClampCaretPosition(inputField.selectionFocusPosition, generatorResult);
        }

        /// <summary>
        ///     Claps the free-view caret position to visible position.
        /// </summary>
        /// <param name="position">The free-view caret position.</param>
        /// <param name="generatorResult">The generator post-processor.</param>
        /// <returns></returns>
        private static int ClampCaretPosition(int position, IRichTextGeneratorResult generatorResult)
        {
            var simpleResult = (SimpleRichTextGeneratorResult)generatorResult;
            return Mathf.Min(Mathf.Max(position, simpleResult.BeginTagLength), simpleResult.Text.Length - simpleResult.EndTagLength);
        }

        #endregion // IRichTextCaretSupport members
    }

    /// <summary>
    ///     Rich text generator result implementation.
    /// </summary>
    public class SimpleRichTextGeneratorResult
        : IRichTextGeneratorResult
    {
        /// <summary>
        ///     Actual runtime text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        ///     Begin tag character number.
        /// </summary>
        public int BeginTagLength { get; set; }

        /// <summary>
        ///     End tag character number.
        /// </summary>
        public int EndTagLength { get; set; }

        /// <summary>
        ///     Rich text data that represents the used formatting for the text.
        /// </summary>
        public IRichTextData BaseData { get; set; }
    }
}
