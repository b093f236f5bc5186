using System.Configuration;

namespace AlcoholTesterUploader.WPF.Properties
{
    /// <summary>
    /// The program's user settings (App.config, section userSettings).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings) Synchronized(new Settings());

        /// <summary>
        /// The user's password; empty while none is stored.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Password
        {
            get { return (string) this["Password"]; }
            set { this["Password"] = value; }
        }
    }
}
