/*
 * Code-behind for the sub window: sets its icon, fixes its top edge, and runs the view model's
 * load command once loaded.
 */
using System.Windows;
using System.Windows.Interop;
using ZallaTo.OfsOutlookAddin.Application.Properties;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.Views
{
    /// <summary>
    /// Logique d'interaction pour SubWindowView.xaml
    /// </summary>
    public partial class SubWindowView : Window
    {
        public SubWindowView()
        {
            InitializeComponent();
            Icon = Imaging.CreateBitmapSourceFromHIcon(ZallaTo.OfsOutlookAddin.Application.Properties.Resources.favicon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            // Top is in device-independent units, so the window starts 30 units below the top of
            // the desktop.
            Top = 30;
            Loaded += (s, e) => (DataContext as ViewModels.ViewModelBase)?.OnLoadedCommand?.Execute(null);
        }
    }
}
