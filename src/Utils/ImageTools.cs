// SKELETON
using System;
using TelneMex.Core.Data;

namespace TelneMex.Utils
{
    public static class ImageTools
    {
        public static void ImportImage(IContainer container, Uri file, Action<string, string> done, Action<string> failed, bool makeThumbnail) =>
            throw new NotImplementedException();
    }
}
