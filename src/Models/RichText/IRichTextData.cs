/*
 * One styled run of rich text, holding its string, size, color and font style; Serialize produces
 * an object and Deserialize fills the run from a non-null enumerable.
 */
using System.Collections;
using UnityEngine;
using JetBrains.Annotations;


namespace TelneMex.Models.RichText
{
    public interface IRichTextData
    {
        string      Text            { get; }

        int         Size            { get; }

        Color       TextColor       { get; }

        FontStyle   Style           { get; }

        object      Serialize       ();


        void        Deserialize     ([NotNull] IEnumerable data);
    }
}
