using System.Windows.Controls;
using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.Views
{
    public partial class TermsView : UserControl
    {
        public TermsView()
        {
            InitializeComponent();
            // Loaded can fire again when the view is re-added, so the load command may run more
            // than once.
            Loaded += (s, e) => (DataContext as ViewModelBase)?.OnLoadedCommand?.Execute(null);
        }
    }
}
