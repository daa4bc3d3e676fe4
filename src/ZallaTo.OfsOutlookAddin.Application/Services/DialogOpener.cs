/*
 * Passes dialog show and close requests straight to the static DialogHost methods of
 * MaterialDesignThemes, so callers can depend on IDialogOpener and can swap in another
 * implementation.
 */
using System.Threading.Tasks;
using MaterialDesignThemes.Wpf;

namespace ZallaTo.OfsOutlookAddin.Application.Services
{
    public class DialogOpener : IDialogOpener
    {
        public Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler, DialogClosingEventHandler closingEventHandler)
        {
            return MaterialDesignThemes.Wpf.DialogHost.Show(content, dialogIdentifier, openedEventHandler, closingEventHandler);
        }
        public void Close(object dialogIdentifier)
        {
            MaterialDesignThemes.Wpf.DialogHost.Close(dialogIdentifier);
        }
    }
}
