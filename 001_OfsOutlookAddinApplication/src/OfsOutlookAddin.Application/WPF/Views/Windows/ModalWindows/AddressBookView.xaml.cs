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
        }
    }
}
