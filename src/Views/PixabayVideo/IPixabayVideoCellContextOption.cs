/*
 * Internal option entry that is set with a name and a parameterless callback.
 */
using System;
using JetBrains.Annotations;


namespace TelneMex.Views.PixabayVideo
{
    internal interface IPixabayVideoCellContextOption
    {
        void Set ( string optionName, Action callback );
    }
}
