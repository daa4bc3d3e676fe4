/*
 * Code-behind for the address book dialog: it sets the window icon and passes the loaded and
 * list-selection events to the view model held in DataContext.
 */
using System.Windows;
using System.Windows.Interop;
using ZallaTo.OfsOutlookAddin.Application.Properties;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.Views.ModalWindows
{
    /// <summary>
    /// Logique d'interaction pour AddressBookView.xaml
    /// </summary>
    public partial class AddressBookView : Window
    {
        public AddressBookView()
        {
            InitializeComponent();
            Icon = Imaging.CreateBitmapSourceFromHIcon(ZallaTo.OfsOutlookAddin.Application.Properties.Resources.favicon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            // If DataContext is not a ViewModelBase or has no OnLoadedCommand, the
            // null-conditional chain skips the call; otherwise the command runs with a null
            // parameter.
            Loaded += (s, e) => (DataContext as ViewModels.ViewModelBase)?.OnLoadedCommand?.Execute(null);
        }

        // SelectionChanged は Command にバインドできないため、ビューモデルのコマンドへ渡す
        private void AddressBook_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            (DataContext as ViewModels.ModalWindows.AddressBookViewModel)?.OnAddressBookListSelectionChangedCommand.Execute(e);
        }
    }
}
