namespace Utilities.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool new_clean_string
        {
            get
            {
                return ((bool)(this["new_clean_string"]));
            }
            set
            {
                this["new_clean_string"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://docs.example/downloads/")]
        public string update_server
        {
            get
            {
                return ((string)(this["update_server"]));
            }
            set
            {
                this["update_server"] = value;
            }
        }
    }
}
