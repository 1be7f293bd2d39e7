/*
 * Builds a non-null generator result from a non-null sequence of styled text runs.
 */
using System.Collections.Generic;
using JetBrains.Annotations;


namespace TelneMex.Models.RichText
{
    public interface IRichTextGenerator
    {
        [NotNull]       IRichTextGeneratorResult        GenerateText    ([NotNull] IEnumerable<IRichTextData> dataList);
    }
}
