/*
 * Backs a settings screen where the user edits an access token and proxy settings, saves them and
 * runs a connection test. On load, the stored user configuration is copied into the bindable
 * properties and kept as a snapshot. A combined stream compares each field with that snapshot to
 * show or hide the unsaved-changes snackbar. Save and connection test share one enabling condition
 * built from validation errors, which ignores proxy errors while the proxy is off. Each command
 * first opens a confirmation dialog on "RootDialog", and its closing handler keeps the dialog
 * open, shows a spinner, does the work, then swaps in a completion or error view.
 */
using MaterialDesignThemes.Wpf;
using ZallaTo.OfsOutlookAddin.Application.Properties;
using ZallaTo.OfsOutlookAddin.Application.Services;
using ZallaTo.OfsOutlookAddin.Application.ValidationAttributes;
using ZallaTo.OfsOutlookAddin.Application.WPF.Views.Dialogs;
using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.Dialogs;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIResults;
using ZallaTo.OfsOutlookAddin.Domain.Services;
using ZallaTo.OfsOutlookAddin.Domain.Utils;
using ZallaTo.OfsOutlookAddin.Infrastructure.Models;
using ZallaTo.OfsOutlookAddin.Infrastructure.Repositories;
using Reactive.Bindings;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels
{
    /// <summary>
    /// 「アドイン設定」画面の ViewModel クラスです。
    /// </summary>
    internal class ConfigurationViewModel : ViewModelBase
    {
        /// <summary>
        /// アプリケーション設定の <see cref="IApplicationConfigurationRepository"/> のインスタンスです。
        /// </summary>
        private readonly IApplicationConfigurationRepository _applicationConfigurationRepository;

        /// <summary>
        /// ユーザー設定の <see cref="IUserConfigurationRepository"/> のインスタンスです。
        /// </summary>
        private readonly IUserConfigurationRepository _userConfigurationRepository;

        /// <summary>
        /// API通信の <see cref="IAPIService"/> のインスタンスです。
        /// </summary>
        private readonly IAPIService _apiService;

        ///<summary>
        ///ダイアログ管理サービスのインターフェイスです。
        ///</summary>
        private readonly IDialogOpener _dialogOpener;

        /// <summary>
        /// 「アドイン設定」でロードされたユーザー設定を保持するフィールドです。
        /// </summary>
        private UserConfiguration _userConfigurationOnLoaded = null!;

        #region Bindings Properties:

        /// <summary>
        /// 未保存の Snackbar を表示しているかどうかを取得します。
        /// </summary>
        public ReactiveProperty<bool> SnackbarActive { get; }

        /// <summary>
        /// 未保存であるときの Snackbar のメッセージを取得します。
        /// </summary>
        public ReactivePropertySlim<string?> SnackbarText { get; internal set; } = new();

        /// <summary>
        /// 保存コマンドを取得します。
        /// </summary>
        public AsyncReactiveCommand OnSaveCommand { get; }

        /// <summary>
        /// 接続テストコマンドを取得します。
        /// </summary>
        public AsyncReactiveCommand OnConnectTestCommand { get; }

        /// <summary>
        /// 「発行したアクセストークン」の入力値を取得します。
        /// </summary>
        [RequiredValidation]
        public ReactiveProperty<string?> AccessToken { get; } = new(mode: ReactivePropertyMode.IgnoreInitialValidationError);

        /// <summary>
        /// 「プロキシ使用の有無」のチェックボックスの入力値を取得します。
        /// </summary>
        public ReactivePropertySlim<bool> ProxyEnabled { get; } = new(false);

        /// <summary>
        /// 「プロキシ URL」の入力値を取得します。
        /// </summary>
        [RequiredValidation, ProxyURLValidation]
        public ReactiveProperty<string?> ProxyURL { get; } = new(mode: ReactivePropertyMode.IgnoreInitialValidationError);

        /// <summary>
        /// 「プロキシポート」の入力値を取得します。
        /// </summary>
        [RequiredValidation, NumericLongValidation, NumericDoubleRangeValidation(MinValue = 1, MaxValue = 65535)]
        public ReactiveProperty<string?> ProxyPort { get; } = new(mode: ReactivePropertyMode.IgnoreInitialValidationError);

        /// <summary>
        /// 「プロキシ認証ユーザー」の入力値を取得します。
        /// </summary>
        public ReactiveProperty<string?> ProxyAuthUser { get; } = new(mode: ReactivePropertyMode.IgnoreInitialValidationError);

        /// <summary>
        /// 「プロキシ認証パスワード」の入力値を取得します。
        /// </summary>
        public ReactiveProperty<string?> ProxyAuthPassword { get; } = new(mode: ReactivePropertyMode.IgnoreInitialValidationError);

        #endregion Bindings Properties:

        /// <summary>
        /// <see cref="ConfigurationViewModel"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="applicationConfigurationRepository">アプリケーション設定の <see cref="IApplicationConfigurationRepository"/> のインスタンスです。</param>
        /// <param name="userConfigurationRepository">ユーザー設定の <see cref="IUserConfigurationRepository"/> のインスタンスです。</param>
        /// <param name="apiService">API通信の <see cref="IAPIService"/> のインスタンスです。</param>
        /// <param name="dialogOpener">ダイアログ管理サービスの <see cref="IDialogOpener"/> のインスタンスです。</param>
        public ConfigurationViewModel(
            IApplicationConfigurationRepository applicationConfigurationRepository,
            IUserConfigurationRepository userConfigurationRepository,
            IAPIService apiService,
            IDialogOpener dialogOpener)
        {
            _applicationConfigurationRepository = applicationConfigurationRepository;
            _userConfigurationRepository = userConfigurationRepository;
            _apiService = apiService;
            _dialogOpener = dialogOpener;

            // The snackbar flag stays false until loading has finished. After that it turns true
            // as soon as any one field differs from the snapshot taken in LoadedTaskAsync. The
            // checkbox is compared with != and the text fields with IsChanged.
            SnackbarActive =
                IsLoaded.CombineLatest(
                    AccessToken, ProxyEnabled, ProxyURL, ProxyPort, ProxyAuthUser, ProxyAuthPassword, (isLoaded, accessToken, proxyEnabled, proxyURL, proxyPort, proxyAuthUser, proxyAuthPassword) =>
                    {
                        if (isLoaded == false) { return false; }
                        // The snapshot field is declared non-null, but it holds null until
                        // LoadedTaskAsync assigns it, so this guard keeps the lambda from
                        // dereferencing it early.
                        if (_userConfigurationOnLoaded == null) { return false; }
                        return
                            accessToken.IsChanged(_userConfigurationOnLoaded.APIAccessToken) ||
                            proxyEnabled != _userConfigurationOnLoaded.ProxyEnabled ||
                            proxyURL.IsChanged(_userConfigurationOnLoaded.ProxyURL) ||
                            proxyPort.IsChanged(_userConfigurationOnLoaded.ProxyPort) ||
                            proxyAuthUser.IsChanged(_userConfigurationOnLoaded.ProxyAuthUser) ||
                            proxyAuthPassword.IsChanged(_userConfigurationOnLoaded.ProxyAuthPassword);
                    }).ToReactiveProperty();

            // The message is set only once here; afterwards only SnackbarActive changes whether it
            // is shown.
            SnackbarText.Value = Resources.ConfigurationView_NotSavedAttention;

            // 「アクセストークン」バリデーション
            AccessToken.SetValidateAttribute(() => AccessToken);
            // 「プロキシ URL」バリデーション
            ProxyURL.SetValidateAttribute(() => ProxyURL);
            // 「プロキシポート」バリデーション
            ProxyPort.SetValidateAttribute(() => ProxyPort);
            // 「プロキシ認証ユーザー」バリデーション
            ProxyAuthUser.SetValidateAttribute(() => ProxyAuthUser);
            // 「プロキシ認証パスワード」バリデーション
            ProxyAuthPassword.SetValidateAttribute(() => ProxyAuthPassword);

            // While the proxy is off, only the token's errors count. For example, proxy off with a
            // valid token and an empty proxy URL allows saving. Proxy on with port "70000" blocks
            // it, because that fails the 1–65535 range. The proxy user and password fields are not
            // part of this condition.
            var canSave = IsLoaded.CombineLatest(AccessToken.ObserveHasErrors, ProxyEnabled, ProxyURL.ObserveHasErrors, ProxyPort.ObserveHasErrors, (isLoaded, accessTokenHasErrors, proxyEnabled, proxyURLHasErrors, proxyPortHasErrors) =>
            {
                if (isLoaded == false) { return false; }
                if (proxyEnabled == false) { return !accessTokenHasErrors; }  // 「プロキシ使用の有無」がFALSE
                return !accessTokenHasErrors && !proxyURLHasErrors && !proxyPortHasErrors;
            }).ToReactiveProperty();

            // The load command has no enabling condition; it runs the load that fills the fields
            // and sets IsLoaded.
            OnLoadedCommand = new AsyncReactiveCommand().WithSubscribe(LoadedTaskAsync);

            // Save and connection test are built on the same canSave stream, so they always enable
            // and disable together.
            OnSaveCommand = new AsyncReactiveCommand(canSave)
                .WithSubscribe(SaveTaskAsync);

            OnConnectTestCommand = new AsyncReactiveCommand(canSave)
                .WithSubscribe(ConnectTestTaskAsync);
        }

        /// <summary>
        /// ロードコマンド処理を行う非同期メソッドです。
        /// </summary>
        /// <returns>非同期メソッドの状態を表す <see cref="Task"/> オブジェクトです。</returns>
        private async Task LoadedTaskAsync()
        {
            // The snapshot is stored before the fields are filled, and IsLoaded is set last. While
            // the fields change, the snackbar lambda therefore still returns false, and it only
            // starts comparing once every field holds its loaded value.
            var uc = await _userConfigurationRepository.GetAsync();
            _userConfigurationOnLoaded = uc;
            AccessToken.Value = uc.APIAccessToken;
            ProxyEnabled.Value = uc.ProxyEnabled;
            ProxyURL.Value = uc.ProxyURL;
            ProxyPort.Value = uc.ProxyPort;
            ProxyAuthUser.Value = uc.ProxyAuthUser;
            ProxyAuthPassword.Value = uc.ProxyAuthPassword;
            IsLoaded.Value = true;
        }

        /// <summary>
        /// 保存コマンド処理を行う非同期メソッドです。
        /// </summary>
        /// <returns>非同期メソッドの状態を表す <see cref="Task"/> オブジェクトです。</returns>
        private async Task SaveTaskAsync()
        {
            var dialogView = new ConfirmView
            {
                DataContext = new ConfirmViewModel (Resources.ConfigurationView_ConfirmText_Save)
            };
            // This only opens the confirmation; saving happens in SaveConfirmClosingEventHandler
            // when the dialog is closing.
            await _dialogOpener.Show(dialogView, "RootDialog", null, SaveConfirmClosingEventHandler);
        }

        /// <summary>
        /// 保存コマンド確認ダイアログのクローズ時の処理を行うイベント ハンドラーです。
        /// </summary>
        /// <param name="sender">ダイアログのイベント発行元オブジェクトです。</param>
        /// <param name="eventArgs">ダイアログの発行したイベントの情報が格納されている <see cref="DialogClosingEventArgs"/> です。</param>
        private void SaveConfirmClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
            // Only an explicit false lets the dialog close with nothing done. A parameter that is
            // true, null or not a bool falls through and proceeds with the save.
            if (eventArgs.Parameter is bool b)
            {
                if (b == false) return;
            }

            // Cancelling the close keeps the same dialog session open, so it can show the spinner
            // and then the result view. The session is closed later through Session.Close(false).
            eventArgs.Cancel();
            eventArgs.Session.UpdateContent(new SpinnerView());

            // The save reads a fresh configuration with the synchronous Get rather than reusing
            // the snapshot, copies the six on-screen values into it, and saves it. It then makes
            // it the new snapshot so later comparisons are made against what was saved.
            Observable.FromAsync(async () =>
            {
                var uc = _userConfigurationRepository.Get();
                uc.APIAccessToken = AccessToken.Value;
                uc.ProxyEnabled = ProxyEnabled.Value;
                uc.ProxyURL = ProxyURL.Value;
                uc.ProxyPort = ProxyPort.Value;
                uc.ProxyAuthUser = ProxyAuthUser.Value;
                uc.ProxyAuthPassword = ProxyAuthPassword.Value;
                await _userConfigurationRepository.SaveAsync(uc);
                _userConfigurationOnLoaded = uc;
                // The combined snackbar stream re-evaluates only when one of its sources emits.
                // Replacing the snapshot alone would leave the snackbar showing, so it is cleared
                // directly.
                SnackbarActive.Value = false;
            })
              .ObserveOn(SynchronizationContext.Current)
              .Subscribe(
                value => {
                    // Because of ObserveOn with the context captured when this handler ran, both
                    // callbacks run on that context, which is where the dialog views are created
                    // and swapped in.
                    var completeView = new CompleteView
                    {
                        DataContext = new CompleteViewModel(() => eventArgs.Session.Close(false))
                    };
                    eventArgs.Session.UpdateContent(completeView);
                },
                error => {
                    // The error text is the generic unhandled-error message followed by the
                    // exception's own message.
                    var errorView = new ErrorView
                    {
                        DataContext = new ErrorViewModel(Resources.Common_UnhandledErrorOccurred + error.Message, () => eventArgs.Session.Close(false))
                    };
                    eventArgs.Session.UpdateContent(errorView);
                }
            );
        }

        /// <summary>
        /// 接続テストコマンド処理を行う非同期メソッドです。
        /// </summary>
        /// <returns>非同期メソッドの状態を表す <see cref="Task"/> オブジェクトです。</returns>
        private async Task ConnectTestTaskAsync()
        {
            var dialogView = new ConfirmView
            {
                DataContext = new ConfirmViewModel(Resources.ConfigurationView_ConfirmText_ConnectTest)
            };
            // This follows the same confirm-then-handle pattern as the save command, with
            // ConnectTestConfirmClosingEventHandler doing the work.
            await _dialogOpener.Show(dialogView, "RootDialog", null, ConnectTestConfirmClosingEventHandler);
        }

        /// <summary>
        /// 接続テストコマンド確認ダイアログのクローズ時の処理を行うイベント ハンドラーです。
        /// </summary>
        /// <param name="sender">ダイアログのイベント発行元オブジェクトです。</param>
        /// <param name="eventArgs">ダイアログの発行したイベントの情報が格納されている <see cref="DialogClosingEventArgs"/> です。</param>
        private void ConnectTestConfirmClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
            // As with save, only an explicit false skips the test; any other parameter runs it.
            if (eventArgs.Parameter is bool b)
            {
                if (b == false) return;
            }

            eventArgs.Cancel();
            eventArgs.Session.UpdateContent(new SpinnerView());

            // The domain comes from the stored user configuration through GetAPIDomain. The token
            // and proxy, however, come from the unsaved on-screen values, so the test checks the
            // current edits against the saved domain choice.
            var applicationConfiguration = _applicationConfigurationRepository.Get();
            var userConfiguration = _userConfigurationRepository.Get();

            // The proxy is built from a temporary UserConfiguration that holds only the five
            // on-screen proxy fields. The request ID is a fixed literal that marks this as a test
            // call.
            var apiRequest = new StatusRequest
            {
                Domain = applicationConfiguration.GetAPIDomain(userConfiguration),
                StatusAPIPath = applicationConfiguration.APIStatusPath,
                AccessToken = AccessToken.Value,
                SendFileRequestId = "#Outlook.AddIn.Test#.SendFileRequestId",
                Proxy = UserConfigurationUtils.GetProxy(
                    new UserConfiguration
                    {
                        ProxyEnabled = ProxyEnabled.Value,
                        ProxyURL = ProxyURL.Value,
                        ProxyPort = ProxyPort.Value,
                        ProxyAuthUser = ProxyAuthUser.Value,
                        ProxyAuthPassword = ProxyAuthPassword.Value
                    }
                )
            };
            // The API task is wrapped as an observable so that its result and any exception are
            // both delivered on the captured context.
            _apiService.StatusAsync(apiRequest).ToObservable()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(
                    (result) =>
                    {
                        // Failures are listed one per line, each prefixed with " * ". For example,
                        // errors "A" and "B" become " * A\r\n * B".
                        if (!result.IsConnectTestSuccess())
                        {
                            // 接続テストERROR
                            var errorText = String.Join( "\r\n", result.GetErrors().Select(e => " * " + e.Message));
                            var errorView = new ErrorView
                            {
                                DataContext = new ErrorViewModel(errorText, () => eventArgs.Session.Close(false))
                            };
                            eventArgs.Session.UpdateContent(errorView);
                        }
                        else
                        {
                            // 接続テストしかSUCCESS
                            var completeView = new CompleteView
                            {
                                DataContext = new CompleteViewModel(Resources.ConfigurationView_CompleteTitle_ConnectSuccess, Resources.ConfigurationView_CompleteText_ConnectSuccess, () => eventArgs.Session.Close(false))
                            };
                            eventArgs.Session.UpdateContent(completeView);
                        }
                    },
                    (error) =>
                    {
                        // Unlike the save path, this error view shows only the generic message and
                        // not the exception's message.
                        var errorView = new ErrorView
                        {
                            DataContext = new ErrorViewModel(Resources.Common_UnhandledErrorOccurred, () => eventArgs.Session.Close(false))
                        };
                        eventArgs.Session.UpdateContent(errorView);
                    }
                );
        }
    }
}
