using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Office.Tools.Outlook;
using Xunit;
using ZallaTo.OfsOutlookAddin.Application;
using ZallaTo.OfsOutlookAddin.Application.Properties;
using Outlook = Microsoft.Office.Interop.Outlook;

// Settings.Default and the add-in (one per process, as in Outlook) are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZallaTo.OfsOutlookAddin.Tests
{
    /// <summary>Does Outlook's part: creates and starts the add-in through the VSTO stand-in, once.</summary>
    internal static class AddInHost
    {
        private class HostServices : IServiceProvider
        {
            public Outlook.Application Outlook { get; } = new Outlook.Application();
            public object GetService(Type serviceType) => serviceType == typeof(Outlook.Application) ? Outlook : null;
        }

        /// <summary>
        /// This is built once per process. The settings are reset and TermsChecked is set first, so
        /// SettingsAfterStart shows only what Start changed.
        /// </summary>
        private static readonly Lazy<ThisAddIn> s_addIn = new Lazy<ThisAddIn>(() =>
        {
            Settings.Default.Reset();
            Settings.Default.TermsChecked = true;
            var addIn = new ThisAddIn(new Factory(), new HostServices());
            addIn.Start();
            SettingsAfterStart = (Settings.Default.IsUpgraded, Settings.Default.TermsChecked);
            return addIn;
        });

        public static ThisAddIn AddIn => s_addIn.Value;

        /// <summary>IsUpgraded and TermsChecked right after the start (TermsChecked was true before it).</summary>
        public static (bool, bool) SettingsAfterStart { get; private set; }

        /// <summary>The add-in's services as the program joins them, over a fresh Outlook.</summary>
        public static IServiceProvider Services(Outlook.Application outlook)
        {
            // The shared add-in is pointed at this test's Outlook before DIConfig builds the
            // services, so each test sees its own Outlook.
            AddIn.Application = outlook;
            return DIConfig.Initialize(AddIn).BuildServiceProvider();
        }
    }
}
