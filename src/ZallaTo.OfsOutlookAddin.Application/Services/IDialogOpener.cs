using System.Threading.Tasks;
using MaterialDesignThemes.Wpf;

namespace ZallaTo.OfsOutlookAddin.Application.Services
{
    public interface IDialogOpener
    {
        /// <summary>
        /// Completes when the dialog closes. dialogIdentifier selects the dialog host, for example
        /// "RootDialog".
        /// </summary>
        Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler, DialogClosingEventHandler closingEventHandler);
        void Close(object dialogIdentifier);
    }
}
