/*
 * Saves a UserConfiguration through the repository from the add-in's DI container, rereads the
 * stored settings and checks that every field comes back. It then checks that UpgradeIfNeeded
 * clears the terms agreement only on its first call after a Reset, and that application
 * configuration values come from the shipped app config. All tests share Settings.Default, so the
 * Reload and Reset calls decide whether a check sees stored or in-memory values.
 */
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZallaTo.OfsOutlookAddin.Application.Properties;
using ZallaTo.OfsOutlookAddin.Infrastructure.Models;
using ZallaTo.OfsOutlookAddin.Infrastructure.Repositories;

namespace ZallaTo.OfsOutlookAddin.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test resolves the repository
        /// from a fresh container around a new Outlook Application object.
        /// </summary>
        private readonly IUserConfigurationRepository _repository =
            AddInHost.Services(new Microsoft.Office.Interop.Outlook.Application()).GetService<IUserConfigurationRepository>();

        [Fact]
        public void UserConfiguration_IsSavedAndReadBackFromSettings()
        {
            var saved = new UserConfiguration
            {
                IsUpgraded = true, TermsChecked = true, APIAccessToken = "token",
                ProxyEnabled = true, ProxyURL = "http://proxy", ProxyPort = "8080", ProxyAuthUser = "user", ProxyAuthPassword = "pass",
                DebugAPIDomain = "dev.ofs.example.com", DebugMaxChunkSizeBytes = 1234,
            };
            Assert.True(_repository.Save(saved));
            // Reload drops in-memory values and rereads the stored ones, so the Get below proves
            // the data was written and not just held in memory.
            Settings.Default.Reload();

            var read = _repository.Get();

            // Comparing one tuple of all ten fields puts every mismatch into a single failure
            // message.
            Assert.Equal(
                (saved.IsUpgraded, saved.TermsChecked, saved.APIAccessToken, saved.ProxyEnabled, saved.ProxyURL, saved.ProxyPort, saved.ProxyAuthUser, saved.ProxyAuthPassword, saved.DebugAPIDomain, saved.DebugMaxChunkSizeBytes),
                (read.IsUpgraded, read.TermsChecked, read.APIAccessToken, read.ProxyEnabled, read.ProxyURL, read.ProxyPort, read.ProxyAuthUser, read.ProxyAuthPassword, read.DebugAPIDomain, read.DebugMaxChunkSizeBytes));
            Assert.Equal(8080, read.ProxyPortAsInt());
        }

        [Fact]
        public void UpgradeIfNeeded_ClearsTermsCheckedOnce()
        {
            // Reset restores the default settings, so UpgradeIfNeeded starts from the defaults
            // whatever earlier tests stored.
            Settings.Default.Reset();
            Settings.Default.TermsChecked = true;

            Assert.True(_repository.UpgradeIfNeeded());
            Assert.False(_repository.Get().TermsChecked);

            Settings.Default.TermsChecked = true;
            // The second call returns false and leaves TermsChecked true, so the clearing happens
            // only once.
            Assert.False(_repository.UpgradeIfNeeded());
            Assert.True(_repository.Get().TermsChecked);
        }

        [Fact]
        public void ApplicationConfiguration_IsReadFromTheShippedAppConfig()
        {
            var ac = AddInHost.Services(new Microsoft.Office.Interop.Outlook.Application()).GetService<IApplicationConfigurationRepository>().Get();

            // These expectations rest on the test project's app config, where debug mode is on and
            // the default domain is ofs.example.com.
            Assert.True(ac.IsDebugMode);
            Assert.Equal(("ofs.example.com", 10485760L, 10, 100), (ac.APIDomainDefault, ac.MaxChunkSizeBytes, ac.MaxSendFilesListSize, ac.MaxSendAddressListSize));
            Assert.Equal("/api/v1/send-file-requests/begin", ac.APIBeginPath);
            Assert.All(new[] { ac.APIUploadPath, ac.APICompletePath, ac.APIStatusPath, ac.APIDomainDev, ac.APIDomainStg, ac.ServiceTermsURLDefault, ac.PrivacyPolicyURLDefault, ac.ServiceManualURLDefault }, Assert.NotEmpty);
        }
    }
}
