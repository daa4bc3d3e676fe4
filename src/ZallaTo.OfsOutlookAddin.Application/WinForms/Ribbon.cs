/*
 * Serves the add-in's ribbon to Office: it returns the ribbon XML from an embedded resource and
 * supplies the button image. The open-window callback either brings back a sub-window that is
 * still shown or builds a new one. The new window's view models come from the service collection,
 * each page created lazily on first use. The start tab depends on whether the user has accepted
 * the terms.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using ZallaTo.OfsOutlookAddin.Application.Properties;
using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels;
using ZallaTo.OfsOutlookAddin.Application.WPF.Views;
using ZallaTo.OfsOutlookAddin.Domain.Utils;
using ZallaTo.OfsOutlookAddin.Infrastructure.Repositories;
using Office = Microsoft.Office.Core;
using System.Runtime.InteropServices;
using System.Drawing;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Windows.Forms.Integration;

namespace ZallaTo.OfsOutlookAddin.Application.WinForms
{
    [ComVisible(true)]
    public class Ribbon : Office.IRibbonExtensibility
    {
        /// <summary>
        /// Set by Ribbon_Load, when Office gives the ribbon instance.
        /// </summary>
        private Office.IRibbonUI _ribbon;
        /// <summary>
        /// The last window opened; it is reused only while it still has a presentation source.
        /// </summary>
        private SubWindowView _subWindowView;

        private readonly IServiceCollection _serviceCollection;

        public Ribbon(IServiceCollection serviceCollection)
        {
            _serviceCollection = serviceCollection;
        }

        #region IRibbonExtensibility のメンバー

        /// <summary>
        /// The ribbon ID is ignored, so every ribbon gets the same XML.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            return GetResourceText("ZallaTo.OfsOutlookAddin.Application.WinForms.Ribbon.xml");
        }
        #endregion

        public void OpenSubWindow(Office.IRibbonControl control)
        {
            // FromVisual returns null once the window has been closed, so a closed window leads to
            // creating a new one.
            if (_subWindowView != null && System.Windows.PresentationSource.FromVisual(_subWindowView) != null)
            {
                _subWindowView.WindowState = System.Windows.WindowState.Normal;
                _subWindowView.Focus();
                return;
            }
            // 設定ファイルに矛盾がないかを確認する。
            _serviceCollection.BuildServiceProvider().GetService<IApplicationConfigurationRepository>().Get();
            // Each BuildServiceProvider call makes a separate provider, so singletons are not
            // shared between these resolutions. Any exception from either Get stops the method
            // before a window is created.
            var userConfig = _serviceCollection.BuildServiceProvider().GetService<IUserConfigurationRepository>().Get();

            var subWindowView = new SubWindowView();
            _subWindowView = subWindowView;
            var subWindowViewModel = _serviceCollection.BuildServiceProvider().GetService<SubWindowViewModel>();

            subWindowViewModel.SendViewModelLazy = new Lazy<SendViewModel>(() =>
            {
                var sendViewModelTmp = _serviceCollection.BuildServiceProvider().GetService<SendViewModel>();
                // The close command reads the _subWindowView field when it runs, so it closes
                // whatever window that field holds at that moment.
                sendViewModelTmp.OnCloseCommand = new ReactiveCommand().WithSubscribe(() => { _subWindowView.Close(); });
                return sendViewModelTmp;
            });
            subWindowViewModel.ConfigurationViewModelLazy = new Lazy<ConfigurationViewModel>(() =>
            {
                return _serviceCollection.BuildServiceProvider().GetService<ConfigurationViewModel>();
            });
            subWindowViewModel.TermsViewModelLazy = new Lazy<TermsViewModel>(() =>
            {
                return _serviceCollection.BuildServiceProvider().GetService<TermsViewModel>();
            });
            subWindowViewModel.DebugConfigViewModelLazy = new Lazy<DebugConfigViewModel>(() =>
            {
                return _serviceCollection.BuildServiceProvider().GetService<DebugConfigViewModel>();
            });

            subWindowView.DataContext = subWindowViewModel;

            // The terms tab is shown until the user's configuration records that the terms were
            // checked.
            subWindowViewModel.SetContent(userConfig.TermsChecked ? TabKind.SendView : TabKind.TermsView);
            // This lets keyboard input reach a modeless WPF window that has no WPF application of
            // its own.
            ElementHost.EnableModelessKeyboardInterop(subWindowView);
            subWindowView.Show();
        }

        #region リボンのコールバック
        //ここにコールバック メソッドを作成します。ユーザー インターフェイス (UI) を拡張する方法の詳細については、https://go.microsoft.com/fwlink/?LinkID=271226 を参照してください

        public void Ribbon_Load(Office.IRibbonUI ribbonUI)
        {
            _ribbon = ribbonUI;
        }

        public Bitmap Ribbon_GetImage(Office.IRibbonControl ribbonControl)
        {
            // A new bitmap is built from the icon on each call, for every control that asks.
            return Resources.favicon.ToBitmap();
        }
        #endregion


        #region ヘルパー

        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                // The match ignores case, and the first matching resource is returned.
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            // Null when no embedded resource has the given name.
            return null;
        }

        #endregion
    }
}
