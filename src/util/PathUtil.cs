using System;
using System.IO;

namespace PhotoSearch.util
{
    class PathUtil
    {
        /// <summary>
        /// Lower-cased, with its dot, so it compares with TagImage.EXT_WITH_DOT and ".zip".
        /// </summary>
        public static string GetFileExtension(string path)
        {
            return Path.GetExtension(path).ToLowerInvariant();
        }

        public static string GetDesktopDir()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }

        /// <summary>
        /// The program's folder without a trailing separator, so App's sub paths append to it.
        /// </summary>
        public static string GetAppDir()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        public static string GetDataDir()
        {
            return Path.Combine(GetAppDir(), "data");
        }
    }
}
