/*
 * Maps UserConfiguration to and from a caller-supplied ApplicationSettingsBase, one named setting
 * per property. Every name used here must exist in that settings class with a matching type, or
 * the indexer or the casts throw. Save writes all ten values and persists them. UpgradeIfNeeded
 * copies values from a previous version's settings once, guarded by IsUpgraded. Each Async method
 * wraps its synchronous twin in a thread-pool task over the same settings instance.
 */
using ZallaTo.OfsOutlookAddin.Infrastructure.Models;
using System.Configuration;
using System.Threading.Tasks;

namespace ZallaTo.OfsOutlookAddin.Infrastructure.Repositories
{
    public interface IUserConfigurationRepository
    {
        UserConfiguration Get();
        bool UpgradeIfNeeded();
        bool Save(UserConfiguration uc);

        Task<UserConfiguration> GetAsync();
        Task<bool> UpgradeIfNeededAsync();
        Task<bool> SaveAsync(UserConfiguration uc);
    }

    public class PerUserRoamingAndLocalUserConfigurationRepository : IUserConfigurationRepository
    {
        private readonly ApplicationSettingsBase _settingsBase;

        public PerUserRoamingAndLocalUserConfigurationRepository(ApplicationSettingsBase settingsBase)
        {
            _settingsBase = settingsBase;
        }

        /// <summary>
        /// Unboxing casts need exact types: DebugMaxChunkSizeBytes must be stored as long, so a
        /// setting declared as int throws InvalidCastException.
        /// </summary>
        public UserConfiguration Get()
        {
            return new UserConfiguration
            {
                IsUpgraded = (bool)_settingsBase["IsUpgraded"],
                TermsChecked = (bool)_settingsBase["TermsChecked"],
                APIAccessToken = (string)_settingsBase["APIAccessToken"],
                ProxyEnabled = (bool)_settingsBase["ProxyEnabled"],
                ProxyURL = (string)_settingsBase["ProxyURL"],
                ProxyPort = (string)_settingsBase["ProxyPort"],
                ProxyAuthUser = (string)_settingsBase["ProxyAuthUser"],
                ProxyAuthPassword = (string)_settingsBase["ProxyAuthPassword"],
                DebugAPIDomain = (string)_settingsBase["DebugAPIDomain"],
                DebugMaxChunkSizeBytes = (long)_settingsBase["DebugMaxChunkSizeBytes"],
            };
        }

        public Task<UserConfiguration> GetAsync()
        {
            return Task<UserConfiguration>.Run(() => { return Get(); });
        }

        public bool Save(UserConfiguration uc)
        {
            _settingsBase["IsUpgraded"] = uc.IsUpgraded;
            _settingsBase["TermsChecked"] = uc.TermsChecked;
            _settingsBase["APIAccessToken"] = uc.APIAccessToken;
            _settingsBase["ProxyEnabled"] = uc.ProxyEnabled;
            _settingsBase["ProxyURL"] = uc.ProxyURL;
            _settingsBase["ProxyPort"] = uc.ProxyPort;
            _settingsBase["ProxyAuthUser"] = uc.ProxyAuthUser;
            _settingsBase["ProxyAuthPassword"] = uc.ProxyAuthPassword;
            _settingsBase["DebugAPIDomain"] = uc.DebugAPIDomain;
            _settingsBase["DebugMaxChunkSizeBytes"] = uc.DebugMaxChunkSizeBytes;
            _settingsBase.Save();
            // The result is true whenever Save completes; a failure inside it surfaces as an
            // exception instead.
            return true;
        }

        public Task<bool> SaveAsync(UserConfiguration uc)
        {
            return Task<bool>.Run(() => { return Save(uc); });
        }

        public bool UpgradeIfNeeded()
        {
            // Upgrade pulls stored values from the previous version's settings. Setting IsUpgraded
            // afterwards makes later calls return false. These writes stay in memory until Save is
            // called.
            if (!(bool)_settingsBase["IsUpgraded"])
            {
                _settingsBase.Upgrade();
                _settingsBase["IsUpgraded"] = true;
                // Terms of Service存在して更新したとき、TermsChecked = false
                _settingsBase["TermsChecked"] = false;
                return true;
            }
            return false;
        }

        public Task<bool> UpgradeIfNeededAsync()
        {
            return Task<bool>.Run(() => { return UpgradeIfNeeded(); });
        }
    }
}
