using System;
using System.Collections.Generic;
using JetBrains.Annotations;


namespace TelneMex.Views.PixabayVideo
{
    internal interface IPixabayVideoCellContext
    {
        /// <summary>
        /// select must be non-null. action receives an int.
        /// </summary>
        void Set ( [NotNull] IEnumerable<string>  select, Action<int>  action );
    }
}
