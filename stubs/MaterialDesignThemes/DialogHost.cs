// Stand-in for MaterialDesignThemes.Wpf's DialogHost, which no registry here serves: the dialog content is
// shown in a small window owned by the DialogHost's window. Show's Task ends with the parameter the dialog
// was closed with; a closing handler that calls Cancel() keeps the dialog open (with the content it set),
// and a later Session.Close closes it. CloseDialogCommand closes with its CommandParameter.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Each Show call opens a new owned window and DialogSession for the host that Loaded
    /// registered under its Identifier, and closing that window goes through the same closing
    /// handler as Session.Close.
    /// </summary>
    public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);
    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    public class DialogOpenedEventArgs : EventArgs
    {
        public DialogOpenedEventArgs(DialogSession session) { Session = session; }
        public DialogSession Session { get; }
    }

    public class DialogClosingEventArgs : EventArgs
    {
        public DialogClosingEventArgs(DialogSession session, object parameter) { (Session, Parameter) = (session, parameter); }
        public DialogSession Session { get; }
        public object Parameter { get; }
        public bool IsCancelled { get; private set; }
        public void Cancel() => IsCancelled = true;
    }

    public class DialogSession
    {
        private readonly Window _window;
        private readonly DialogClosingEventHandler _closingHandler;
        private readonly TaskCompletionSource<object> _result = new TaskCompletionSource<object>();

        internal DialogSession(Window window, DialogClosingEventHandler closingHandler)
        {
            (_window, _closingHandler) = (window, closingHandler);
            _window.CommandBindings.Add(new CommandBinding(DialogHost.CloseDialogCommand, (s, e) => Close(e.Parameter)));
            _window.Closing += (s, e) => e.Cancel = !_result.Task.IsCompleted && !TryClose(null);
        }

        internal Task<object> Result => _result.Task;

        public void UpdateContent(object content) => _window.Content = content;

        public void Close(object parameter)
        {
            if (TryClose(parameter)) { _window.Close(); }
        }

        private bool TryClose(object parameter)
        {
            if (_result.Task.IsCompleted) { return true; }
            var args = new DialogClosingEventArgs(this, parameter);
            _closingHandler?.Invoke(this, args);
            if (args.IsCancelled) { return false; }
            _result.TrySetResult(parameter);
            return true;
        }
    }

    public class DialogHost : ContentControl
    {
        private static readonly Dictionary<object, DialogHost> s_hosts = new Dictionary<object, DialogHost>();
        private DialogSession _session;

        public static RoutedCommand CloseDialogCommand { get; } = new RoutedCommand();

        public object Identifier { get; set; }

        public DialogHost()
        {
            Loaded += (s, e) => s_hosts[Identifier] = this;
            Unloaded += (s, e) => s_hosts.Remove(Identifier);
        }

        public static Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler, DialogClosingEventHandler closingEventHandler)
        {
            // An identifier with no loaded host throws KeyNotFoundException here, and a second
            // Show on an open host opens another window; MaterialDesignThemes throws
            // InvalidOperationException in both cases.
            var host = s_hosts[dialogIdentifier];
            var window = new Window
            {
                Owner = Window.GetWindow(host),
                Content = content,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                WindowStyle = WindowStyle.ToolWindow,
                ShowInTaskbar = false,
            };
            var session = host._session = new DialogSession(window, closingEventHandler);
            window.Show();
            openedEventHandler?.Invoke(host, new DialogOpenedEventArgs(session));
            return session.Result;
        }

        public static void Close(object dialogIdentifier)
        {
            s_hosts[dialogIdentifier]._session?.Close(null);
        }
    }
}
