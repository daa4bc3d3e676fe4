using System.Windows;
using System.Windows.Controls;
using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.Views
{
    public partial class SendView : UserControl
    {
        public SendView()
        {
            InitializeComponent();
            // Loaded can fire again when the view is re-added to the tree, so the load command may
            // run more than once.
            Loaded += (s, e) => (DataContext as ViewModelBase)?.OnLoadedCommand?.Execute(null);
        }

        // Drop は Command にバインドできないため、ビューモデルのコマンドへ渡す
        private void FileArea_Drop(object sender, DragEventArgs e)
        {
            (DataContext as SendViewModel)?.OnDropFilesCommand.Execute(e);
        }
    }
}
