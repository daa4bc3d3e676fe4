/*
 * Resolves view models from the add-in's container, runs their load, save and selection commands,
 * and checks how settings, validation and command availability interact. Settings.Default is reset
 * before each test, and later checks reload it to confirm what the save commands persisted.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZallaTo.OfsOutlookAddin.Application.Properties;
using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels;
using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.DataGrids;

namespace ZallaTo.OfsOutlookAddin.Tests
{
    // View models that run without WPF, as the program's DI container builds them.
    public class ViewModelTests
    {
        private readonly IServiceProvider _services = AddInHost.Services(new Microsoft.Office.Interop.Outlook.Application());

        /// <summary>
        /// xUnit constructs the class once per test, so this Reset keeps one test's stored values
        /// from reaching the next.
        /// </summary>
        public ViewModelTests() { Settings.Default.Reset(); }

        [Fact]
        public async Task DebugConfig_LoadsAndSavesDomainAndChunkSize()
        {
            Settings.Default.DebugAPIDomain = "stg.ofs.example.com";
            var viewModel = _services.GetService<DebugConfigViewModel>();

            // Loading fills the domain list and the current values: the domain chosen in settings,
            // and the chunk size from the app config default of 10485760, shown as text.
            await viewModel.OnLoadedCommand.ExecuteAsync();
            Assert.Equal(new[] { "dev.ofs.example.com", "stg.ofs.example.com", "ofs.example.com" }, viewModel.ApiDomains);
            Assert.Equal(("stg.ofs.example.com", "10485760"), (viewModel.SelectedApiDomain.Value, viewModel.MaxChunkSizeBytes.Value));

            // A chunk size of 0 disables saving; 2048 enables it again, and the save then stores
            // the domain, and the size as a long.
            viewModel.MaxChunkSizeBytes.Value = "0";
            Assert.False(viewModel.OnSaveCommand.CanExecute());
            viewModel.MaxChunkSizeBytes.Value = "2048";
            viewModel.SelectedApiDomain.Value = "dev.ofs.example.com";
            viewModel.SelectedUILanguage.Value = "en";
            await viewModel.OnSaveCommand.ExecuteAsync();

            Settings.Default.Reload();
            Assert.Equal(("dev.ofs.example.com", 2048L), (Settings.Default.DebugAPIDomain, Settings.Default.DebugMaxChunkSizeBytes));
        }

        [Fact]
        public async Task Configuration_InvalidProxyPortBlocksSavingOnlyWhileTheProxyIsEnabled()
        {
            Settings.Default.APIAccessToken = "token";
            var viewModel = _services.GetService<ConfigurationViewModel>();
            await viewModel.OnLoadedCommand.ExecuteAsync();
            Assert.True(viewModel.OnSaveCommand.CanExecute());
            // With the proxy off, an out-of-range port (99999) raises the snackbar warning but
            // does not stop saving.
            Assert.False(viewModel.SnackbarActive.Value);

            viewModel.ProxyPort.Value = "99999";
            Assert.True(viewModel.OnSaveCommand.CanExecute());
            Assert.True(viewModel.SnackbarActive.Value);

            viewModel.ProxyURL.Value = "http://proxy";
            viewModel.ProxyEnabled.Value = true;
            // Once the proxy is enabled with a URL, the same bad port blocks both saving and the
            // connection test until it becomes 8080.
            Assert.False(viewModel.OnSaveCommand.CanExecute() || viewModel.OnConnectTestCommand.CanExecute());

            viewModel.ProxyPort.Value = "8080";
            Assert.True(viewModel.OnSaveCommand.CanExecute());

            // An empty access token blocks saving whatever the proxy fields hold.
            viewModel.AccessToken.Value = "";
            Assert.False(viewModel.OnSaveCommand.CanExecute());
        }

        [Fact]
        public async Task SubWindow_ShowsOnlyTheTermsUntilTheyAreAgreed()
        {
            var viewModel = _services.GetService<SubWindowViewModel>();
            // The lazy is set by hand so that the configuration view model comes from the same
            // container.
            viewModel.ConfigurationViewModelLazy = new Lazy<ConfigurationViewModel>(() => _services.GetService<ConfigurationViewModel>());

            // The command takes the tab's enum value as a string; while TermsChecked is false,
            // selecting the configuration tab leaves Content null.
            await viewModel.OnViewSelectedCommand.ExecuteAsync(((int)TabKind.ConfigurationView).ToString());
            Assert.Null(viewModel.Content.Value);

            Settings.Default.TermsChecked = true;
            await viewModel.OnViewSelectedCommand.ExecuteAsync(((int)TabKind.ConfigurationView).ToString());
            Assert.IsType<ConfigurationViewModel>(viewModel.Content.Value);
            Assert.Equal(Resources.ConfigurationView_Title, viewModel.SubTitle.Value);
        }

        [Fact]
        public void AddressList_DropsOnlyTrailingEmptyRows()
        {
            // Trace: the leading empty row stays because a filled row follows it, the two empty
            // rows after it are dropped, and the kept empty row comes back with EMailLang "JA".
            var rows = new[] { new AddressViewModel("", "", ""), new AddressViewModel("a@example.com", "A", "EN"), new AddressViewModel("", "", ""), new AddressViewModel("", "", "") };

            var result = AddressViewModel.CreateNewTrailingEmptyElementRemoved(rows).ToList();

            Assert.Equal(new[] { ("", "", "JA"), ("a@example.com", "A", "EN") }, result.Select(r => (r.EMailAddress.Value, r.ReceiverName.Value, r.EMailLang.Value)));
            // The result holds new AddressViewModel objects, none of them the input rows.
            Assert.DoesNotContain(result, r => rows.Contains(r));
        }
    }
}
