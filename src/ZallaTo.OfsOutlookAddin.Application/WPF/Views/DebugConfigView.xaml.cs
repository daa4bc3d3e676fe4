using System.Windows.Controls;
using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.Views
{
    public partial class DebugConfigView : UserControl
    {
        public DebugConfigView()
        {
            InitializeComponent();
            // Runs the view model's load command. Nothing happens if DataContext is not a
            // ViewModelBase.
            Loaded += (s, e) => (DataContext as ViewModelBase)?.OnLoadedCommand?.Execute(null);
        }
    }
}
