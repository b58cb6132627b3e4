namespace WellaTro.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("TraceSourceLogProvider")]
        public string LogProviderType
        {
            get
            {
                return ((string)(this["LogProviderType"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8765")]
        public int LockManagerPort
        {
            get
            {
                return ((int)(this["LockManagerPort"]));
            }
        }
    }
}
