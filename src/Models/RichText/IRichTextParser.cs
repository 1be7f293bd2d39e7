/*
 * Turns a rich-text string into styled runs and is also given a non-null generator result.
 */
using System.Collections.Generic;
using JetBrains.Annotations;


namespace TelneMex.Models.RichText
{
    public interface IRichTextParser
    {
        IEnumerable<IRichTextData>      Parse           ([NotNull] IRichTextGeneratorResult generatorResult, string richText);
    }
}
