/*
 * Contract for updating a UI InputField's caret from a rich-text generator result; both arguments
 * are annotated non-null.
 */
using UnityEngine.UI;
using JetBrains.Annotations;


namespace TelneMex.Models.RichText
{
    public interface IRichTextCaretSupport
    {
        void    UpdateCaret ([JetBrains.Annotations.NotNull] InputField inputField, [JetBrains.Annotations.NotNull] IRichTextGeneratorResult generatorResult);
    }
}
