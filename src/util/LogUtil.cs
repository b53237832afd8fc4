using System;
using System.IO;

namespace PhotoSearch.util
{
    /// <summary>
    /// Appends time, level and message to log.txt in the program's data folder. Worker threads log
    /// too, so writes are serialized.
    /// </summary>
    class LogUtil
    {
        private static readonly object writeLock = new object();

        public static void E(string msg)
        {
            Write("E", msg);
        }

        public static void E(Exception e)
        {
            Write("E", e.ToString());
        }

        public static void W(string msg)
        {
            Write("W", msg);
        }

        public static void I(string msg)
        {
            Write("I", msg);
        }

        public static void D(string msg)
        {
            Write("D", msg);
        }

        private static void Write(string level, string msg)
        {
            lock (writeLock)
            {
                string dir = PathUtil.GetDataDir();
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, "log.txt"), string.Format("{0} [{1}] {2}{3}", DateUtil.Current(), level, msg, Environment.NewLine));
            }
        }
    }
}
