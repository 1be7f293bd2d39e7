using System;
using System.Collections.Generic;
using JetBrains.Annotations;


namespace TelneMex.Views.PixabayVideo
{
    internal interface IPixabayVideoCellContext
    {
        /// <summary>
        /// optionNames must be non-null. action receives an int.
        /// </summary>
        void Set ( [NotNull] IEnumerable<string>  optionNames, Action<int>  action );
    }
}
