/*
 * Code-behind for the send confirmation dialog: it sets the window icon, runs the view model's
 * load command, and sends wheel scrolling over the grid to the enclosing scroll viewer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ZallaTo.OfsOutlookAddin.Application.Properties;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.Views.ModalWindows
{
    /// <summary>
    /// Logique d'interaction pour SendConfirmView.xaml
    /// </summary>
    public partial class SendConfirmView : Window
    {
        public SendConfirmView()
        {
            InitializeComponent();
            Icon = Imaging.CreateBitmapSourceFromHIcon(ZallaTo.OfsOutlookAddin.Application.Properties.Resources.favicon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            Loaded += (s, e) => (DataContext as ViewModels.ViewModelBase)?.OnLoadedCommand?.Execute(null);
        }

        // DataGridにマウスカーソルがあるとき、DataGridのスクロールではなく、ScrollViewerのスクロールとする
        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The walk tests parents only, stops at the first ScrollViewer, and ends without
            // scrolling if a parent is not a UIElement.
            DependencyObject parent = sender as UIElement;
            while (parent != null)
            {
                parent = VisualTreeHelper.GetParent(parent) as UIElement;
                if (parent is ScrollViewer scroll)
                {
                    // Integer division scales the wheel step: a Delta of 120 moves the offset up
                    // by 40, and -120 moves it down by 40; marking the event handled keeps the
                    // grid from scrolling too.
                    scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta / 3);
                    e.Handled = true;
                    break;
                }
            }
        }
    }
}
