using System.Configuration;

namespace PhotoSearch.Properties
{
    /// <summary>
    /// The program's user settings, kept per user by the settings provider.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastDialogPath
        {
            get { return (string)this["LastDialogPath"]; }
            set { this["LastDialogPath"] = value; }
        }
    }
}
