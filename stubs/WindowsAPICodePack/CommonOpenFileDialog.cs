// Stand-in for Microsoft.WindowsAPICodePack.Dialogs (Windows API Code Pack), which no registry here serves:
// the file-open dialog, handing on to WPF's Microsoft.Win32.OpenFileDialog.
using System.Collections.Generic;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult { None, Ok, Cancel }

    public class CommonOpenFileDialog
    {
        private readonly Microsoft.Win32.OpenFileDialog _dialog = new Microsoft.Win32.OpenFileDialog();

        public bool Multiselect
        {
            get => _dialog.Multiselect;
            set => _dialog.Multiselect = value;
        }

        /// <summary>
        /// Before the dialog is shown this stub gives an empty list, unlike the Code Pack, which
        /// throws.
        /// </summary>
        public IEnumerable<string> FileNames => _dialog.FileNames;

        public CommonFileDialogResult ShowDialog()
        {
            return _dialog.ShowDialog() == true ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }
    }
}
