using System.IO;

namespace RalnoRen
{
    public static class FileOperations
    {
        /// <summary>
        /// Deletes the folder with everything in it; a missing folder, or a file still held open, leaves it.
        /// </summary>
        public static void DeleteFolder(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
