using System.Configuration;

namespace ZallaTo.OfsOutlookAddin.Application.Properties
{
    /// <summary>
    /// ユーザー設定 (PerUserRoamingAndLocalUserConfigurationRepository が名前で読み書きする)
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single shared instance so that reads and writes from thread-pool
        /// tasks are serialized.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Property names are the stored keys, through nameof and the repository's by-name access.
        /// Renaming a property orphans the value users already saved under the old name.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsUpgraded { get => (bool)this[nameof(IsUpgraded)]; set => this[nameof(IsUpgraded)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool TermsChecked { get => (bool)this[nameof(TermsChecked)]; set => this[nameof(TermsChecked)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string APIAccessToken { get => (string)this[nameof(APIAccessToken)]; set => this[nameof(APIAccessToken)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ProxyEnabled { get => (bool)this[nameof(ProxyEnabled)]; set => this[nameof(ProxyEnabled)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ProxyURL { get => (string)this[nameof(ProxyURL)]; set => this[nameof(ProxyURL)] = value; }

        /// <summary>
        /// Kept as a string. The 1 to 65535 range check is applied only by ConfigurationViewModel's
        /// validation attributes.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string ProxyPort { get => (string)this[nameof(ProxyPort)]; set => this[nameof(ProxyPort)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ProxyAuthUser { get => (string)this[nameof(ProxyAuthUser)]; set => this[nameof(ProxyAuthUser)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ProxyAuthPassword { get => (string)this[nameof(ProxyAuthPassword)]; set => this[nameof(ProxyAuthPassword)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DebugAPIDomain { get => (string)this[nameof(DebugAPIDomain)]; set => this[nameof(DebugAPIDomain)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public long DebugMaxChunkSizeBytes { get => (long)this[nameof(DebugMaxChunkSizeBytes)]; set => this[nameof(DebugMaxChunkSizeBytes)] = value; }
    }
}
