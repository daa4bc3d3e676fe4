using Microsoft.Extensions.DependencyInjection;
using ZallaTo.OfsOutlookAddin.Application.WinForms;
using ZallaTo.OfsOutlookAddin.Infrastructure.Repositories;
using Office = Microsoft.Office.Core;

namespace ZallaTo.OfsOutlookAddin.Application
{
    public sealed partial class ThisAddIn
    {
        /// <summary>
        /// Builds a provider only to run the settings upgrade. That provider's singletons are
        /// separate from the Ribbon's.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            // 新しいバージョンで初めて起動したとき、前のバージョンのユーザー設定を引き継ぐ
            DIConfig.Initialize(this).BuildServiceProvider().GetService<IUserConfigurationRepository>().UpgradeIfNeeded();
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
        }

        protected override Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            // The Ribbon receives the service collection and builds its own provider from it.
            return new Ribbon(DIConfig.Initialize(this));
        }

        #region VSTO で生成されたコード

        private void InternalStartup()
        {
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        #endregion
    }
}
