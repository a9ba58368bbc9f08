using System.IO;

namespace DocumentServicesClient
{
    public static class Win32IO
    {
        /// <summary>
        /// Creates the folder and any missing parents; throws when the path cannot be created.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
