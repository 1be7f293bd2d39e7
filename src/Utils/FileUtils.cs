using System.IO;

namespace TelneMex.Utils
{
    public static class FileUtils
    {
        /// <summary>
        /// Deletes the file if there is one.
        /// </summary>
        public static void RemoveFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
