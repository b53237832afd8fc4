/*
 * Stores the last path chosen in an open-file dialog in the app's user settings and reads it back.
 */
namespace PhotoSearch.subsystem.misc
{
    class SettingUtil
    {
        public static void SetLastOpenFilePath(string path)
        {
            Properties.Settings.Default.LastDialogPath = path;
            Properties.Settings.Default.Save();
        }

        public static string getLastOpenFilePath()
        {
            return Properties.Settings.Default.LastDialogPath;
        }
    }
}
