/*
 * Drives the file-sending screen. It keeps an editable recipient list and file list, checks them,
 * shows a confirmation window, and then uploads through the API service while a dialog shows
 * progress and the result. On load it reads the user configuration to decide whether a token
 * warning is shown, and that warning also disables the confirm command. On the first load it
 * replaces the recipient rows with addresses taken from the current Outlook context. The add,
 * remove, drop, select, address-book and reset commands all edit the same two collections, and
 * sending runs in a fixed order: validation, confirmation window, then a spinner dialog whose
 * opened handler builds the request and starts the upload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms.Integration;
using MaterialDesignThemes.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using ZallaTo.OfsOutlookAddin.Application.Properties;
using ZallaTo.OfsOutlookAddin.Application.Services;
using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.DataGrids;
using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.Dialogs;
using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.ModalWindows;
using ZallaTo.OfsOutlookAddin.Application.WPF.Views.Dialogs;
using ZallaTo.OfsOutlookAddin.Application.WPF.Views.ModalWindows;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIResults;
using ZallaTo.OfsOutlookAddin.Domain.Services;
using ZallaTo.OfsOutlookAddin.Domain.Utils;
using ZallaTo.OfsOutlookAddin.Infrastructure.Repositories;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels
{
    /// <summary>
    /// ファイル送信用のビューモデルクラスです。
    /// </summary>
    class SendViewModel : ViewModelBase
    {
        /// <summary>
        /// アプリケーション設定のリポジトリ インスタンスを取得・設定します。
        /// </summary>
        internal readonly IApplicationConfigurationRepository _applicationConfigurationRepository;
        /// <summary>
        /// ユーザー設定のリポジトリ インスタンスを取得・設定します。
        /// </summary>
        private readonly IUserConfigurationRepository _userConfigurationRepository;
        /// <summary>
        /// OFS API のサービスを取得・設定します。
        /// </summary>
        private readonly IAPIService _apiService;
        /// <summary>
        /// ダイアログ表示用のサービスを取得・設定します。
        /// </summary>
        private readonly IDialogOpener _dialogOpener;
        /// <summary>
        /// Outlook 用のサービスを取得・設定します。
        /// </summary>
        internal readonly IOutlookService _outlookService;

        /// <summary>
        /// 「Outlook ファイル受信追加」から「宛先に追加」が送られたかどうかを示す値を設定します。
        /// </summary>
        private bool _isAddInToListCopiedFromOutlookContext;

        /// <summary>
        /// メールアドレスの言語のリストを取得します。
        /// </summary>
        public Dictionary<string, string> EMailLangs { get; } = new Dictionary<string, string>()
        {
            { "JA", Resources.EmailLang_JA },
            { "EN", Resources.EmailLang_EN },
            { "ZH", Resources.EmailLang_ZH }
        };

        /// <summary>
        /// スナックバーのアクセストークン無効警告の有効／無効を示す値を取得します。
        /// </summary>
        public ReactiveProperty<bool> SnackbarActive { get; }
        /// <summary>
        /// スナックバーで表示するメッセージを取得します。
        /// </summary>
        public ReactivePropertySlim<string> SnackbarText { get; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// アクセストークンの有効期限の値を取得します。
        /// </summary>
        public ReactivePropertySlim<string> AccessTokenExpirationDateTime { get; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// アクセストークンが有効期限切れしているかどうかを示す値を取得・設定します。
        /// </summary>
        public ReactivePropertySlim<bool> IsAccessTokenExpired { get; } = new ReactivePropertySlim<bool>() { Value = false };

        /// <summary>
        /// 宛先リストのデータのコレクションを取得します。
        /// </summary>
        public ReactiveCollection<AddressViewModel> AddressList { get; } = new ReactiveCollection<AddressViewModel>();
        /// <summary>
        /// 宛先リストの合計数を取得・設定します。
        /// </summary>
        public ReadOnlyReactivePropertySlim<int> AddressListTotalCount { get; }
        /// <summary>
        /// 送信ファイルリストのデータのコレクションを取得します。
        /// </summary>
        public ReactiveCollection<FileViewModel> FileList { get; } = new ReactiveCollection<FileViewModel>();
        /// <summary>
        /// 送信ファイルリストの合計数を取得・設定します。
        /// </summary>
        public ReadOnlyReactivePropertySlim<int> FileListTotalCount { get; }
        /// <summary>
        /// 送信ファイルリストの合計サイズ数を取得・設定します。
        /// </summary>
        public ReadOnlyReactivePropertySlim<string> FileListTotalSize { get; }

        /// <summary>
        /// 宛先へのメッセージの値を取得・設定します。
        /// </summary>
        public ReactivePropertySlim<string> MessageToDestination { get; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// 中継承認者へのメッセージの値を取得・設定します。
        /// </summary>
        public ReactivePropertySlim<string> MessageToApprover { get; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// 中継承認者へのメッセージ領域の表示／非表示を示す値を取得・設定します。
        /// </summary>
        public ReactivePropertySlim<bool> IsMessageToApproverExpanded { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// ファイルエリアのエラー メッセージを取得・設定します。
        /// </summary>
        public ReactivePropertySlim<string> FileDropErrorText { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// 「中継承認者へのメッセージ」リンクをクリックしたときのコマンドを取得します。
        /// </summary>
        public ReactiveCommand OnClickMessageToApproverLink { get; }
        /// <summary>
        /// 「Outlook アドレス帳から追加」リンクをクリックしたときのコマンドを取得します。
        /// </summary>
        public ReactiveCommand OnOpenOutlookAddressBook { get; }
        /// <summary>
        /// 「＋」ボタンをクリックしたときのコマンドを取得します。
        /// </summary>
        public ReactiveCommand OnAddAddressCommand { get; }
        /// <summary>
        /// ドラッグされたファイルをドロップしたときのコマンドを取得します。
        /// </summary>
        public ReactiveCommand<DragEventArgs> OnDropFilesCommand { get; }
        /// <summary>
        /// 「ファイル選択」リンクをクリックしたときのコマンドを取得します。
        /// </summary>
        public ReactiveCommand OnSelectFilesCommand { get; }
        /// <summary>
        /// 「リセット」ボタンをクリックしたときのコマンドを取得します。
        /// </summary>
        public AsyncReactiveCommand OnResetCommand { get; }
        /// <summary>
        /// 「送信内容の確認」ボタンをクリックしたときのコマンドを取得します。
        /// </summary>
        public AsyncReactiveCommand OnSendConfirmCommand { get; }
        /// <summary>
        /// 「×」ボタンをクリックしたときのコマンドを取得・設定します。
        /// </summary>
        public ReactiveCommand OnCloseCommand { get; set; }
        /// <summary>
        /// 「×」ボタンをクリックしたときのコマンドを取得します。
        /// </summary>
        public ReactiveCommand<string> OnRemoveAddressCommand { get; }
        /// <summary>
        /// 送信ファイルリストの「×」ボタンをクリックしたときのコマンドを取得します。
        /// </summary>
        public ReactiveCommand<string> OnRemoveFileCommand { get; }

        /// <summary>
        /// <see cref="SendViewModel"/> クラスのインスタンスを生成します。
        /// </summary>
        /// <param name="applicationConfigurationRepository">アプリケーション設定のリポジトリ インスタンス</param>
        /// <param name="userConfigurationRepository">ユーザー設定のリポジトリ インスタンス</param>
        /// <param name="apiService">OFS API のサービス インスタンス</param>
        /// <param name="dialogOpener">ダイアログへのアクセス方法を提供するサービス</param>
        /// <param name="outlookService">Outlook へのアクセス方法を提供するサービス</param>
        public SendViewModel(IApplicationConfigurationRepository applicationConfigurationRepository,
            IUserConfigurationRepository userConfigurationRepository, IAPIService apiService, IDialogOpener dialogOpener,
            IOutlookService outlookService)
        {
            _applicationConfigurationRepository = applicationConfigurationRepository;
            _userConfigurationRepository = userConfigurationRepository;
            _apiService = apiService;
            _dialogOpener = dialogOpener;
            _outlookService = outlookService;

            // Starts inactive; LoadedTaskAsync turns it on when no access token is stored. Because
            // OnSendConfirmCommand is built from its inverse, the confirm command stays disabled
            // while the warning is active.
            SnackbarActive = new ReactiveProperty<bool>() { Value = false };
            SnackbarText.Value = Resources.SendView_AccessTokenAttention;

            // A blank row is added so the recipient grid has an input line from the start; the
            // remove, reset and address-book paths restore the same single blank row whenever the
            // list would otherwise be empty.
            AddressList.Add(new AddressViewModel("", "", ""));
            // The count is recomputed from the collection on every change notification, so it
            // follows adds, removes and clears alike.
            AddressListTotalCount = AddressList.ToCollectionChanged().Select(_ => AddressList.Count)
                .ToReadOnlyReactivePropertySlim(0);

            FileListTotalCount = FileList.ToCollectionChanged().Select(_ => FileList.Count).ToReadOnlyReactivePropertySlim(0);
            // Each change re-sums every file size instead of keeping a running total; for files of
            // 1024 and 2048 bytes, the sum 3072 is passed to ToHumanReadableByteSize.
            FileListTotalSize = FileList.ToCollectionChanged()
                .Select(_ => StringUtils.ToHumanReadableByteSize(FileList.Sum(e => e.Size.Value)))
                .ToReadOnlyReactivePropertySlim();

            // OnLoadedCommand comes from ViewModelBase and is wired here to LoadedTaskAsync.
            OnLoadedCommand = new AsyncReactiveCommand().WithSubscribe(LoadedTaskAsync);
            // Each run flips the flag, so the approver message area toggles open and closed; the
            // same flag later decides whether the approver message is sent at all.
            OnClickMessageToApproverLink =
                new ReactiveCommand().WithSubscribe(() => IsMessageToApproverExpanded.Value = !IsMessageToApproverExpanded.Value);

            OnOpenOutlookAddressBook = new ReactiveCommand().WithSubscribe(OpenOutlookAddressBookTask);
            OnAddAddressCommand = new ReactiveCommand().WithSubscribe(AddAddressTask);
            // Both remove commands take the row id as their parameter and look the row up by it.
            OnRemoveAddressCommand = new ReactiveCommand<string>().WithSubscribe(RemoveAddressTask);
            OnDropFilesCommand = new ReactiveCommand<DragEventArgs>().WithSubscribe(DropFilesTask);
            OnSelectFilesCommand = new ReactiveCommand().WithSubscribe(SelectFilesTask);
            OnRemoveFileCommand = new ReactiveCommand<string>().WithSubscribe(RemoveFileTask);
            OnResetCommand = new AsyncReactiveCommand().WithSubscribe(ResetTaskAsync);
            OnSendConfirmCommand = SnackbarActive.Inverse().ToAsyncReactiveCommand().WithSubscribe(SendConfirmTaskAsync);
        }

        /// <summary>
        /// ビューが読み込まれた後の処理を実行します。
        /// </summary>
        async Task LoadedTaskAsync()
        {
            var userConfig = await _userConfigurationRepository.GetAsync();
            // An empty or missing token switches the warning snackbar on, which in turn disables
            // the confirm command.
            SnackbarActive.Value = string.IsNullOrEmpty(userConfig.APIAccessToken);

            // These are reset before parsing so that a token without a readable expiry leaves no
            // stale text or expired flag from an earlier load.
            AccessTokenExpirationDateTime.Value = "";
            IsAccessTokenExpired.Value = false;
            // The expiry is shown only when a token exists and JwtUtils can read an expiry from
            // it; the first out value is discarded.
            if (!string.IsNullOrEmpty(userConfig.APIAccessToken) &&
                JwtUtils.TryGetFromToken(userConfig.APIAccessToken, out _, out long expUnix))
            {
                var nowUnix = DateTime.UtcNow.ToUnixTimeSec();
                AccessTokenExpirationDateTime.Value = expUnix.ToUTCDateTimeFromUnixTimeSec().ToDateTimeStrJST();
                // Both sides are Unix seconds, and the comparison is inclusive: with an expiry of
                // 5000 and a current time of 5000, the token already counts as expired.
                IsAccessTokenExpired.Value = nowUnix >= expUnix;
            }

            // The flag makes the Outlook import and the file clearing happen once per instance;
            // later loads keep whatever the user has entered.
            if (!_isAddInToListCopiedFromOutlookContext)
            {
                var addressList = await _outlookService.GetAddressListFromCurrentOutlookContextAsync();
                // The existing rows, including the seeded blank row, are replaced only when
                // Outlook yields at least one address; otherwise the blank row stays.
                if (addressList.Count > 0)
                {
                    AddressList.Clear();
                    foreach (var (address, id) in addressList)
                    {
                        // Each tuple supplies the row id and the e-mail address; the third
                        // argument is left empty.
                        AddressList.Add(new AddressViewModel(id, address, ""));
                    }
                }
                // Set even when no address was found, so an empty result is not fetched again on
                // the next load.
                _isAddInToListCopiedFromOutlookContext = true;

                FileList.Clear();
            }
            IsLoaded.Value = true;
        }

        /// <summary>
        /// 「Outlook アドレス帳から追加」リンクをクリックしたときの処理を実行します。
        /// </summary>
        void OpenOutlookAddressBookTask()
        {
            // The address book opens as a separate modal window. Both callbacks close it, but only
            // the first writes back into this view model's recipient list.
            var view = new AddressBookView();
            var viewModel = new AddressBookViewModel(
                _applicationConfigurationRepository,
                _outlookService,
                list =>
                {
                    // The returned list replaces all current rows instead of being merged with
                    // them.
                    AddressList.Clear();

                    foreach (var address in list)
                    {
                        AddressList.Add(address);
                    }

                    // Keeps one input row in the grid when the user confirms an empty selection.
                    if (AddressList.Count == 0)
                    {
                        AddressList.Add(new AddressViewModel("", "", ""));
                    }

                    view.Close();
                },
                () =>
                {
                    view.Close();
                }
            );
            // The dialog starts from the rows produced by CreateNewTrailingEmptyElementRemoved and
            // added to its own list; the cancel callback only closes the window, so cancelling
            // leaves AddressList untouched.
            foreach (var address in AddressViewModel.CreateNewTrailingEmptyElementRemoved(AddressList))
            {
                viewModel.AddressList.Add(address);
            }
            view.DataContext = viewModel;
            // Lets the WPF window receive keyboard input when it is opened from a message loop
            // that is not WPF's own.
            ElementHost.EnableModelessKeyboardInterop(view);
            // ShowDialog blocks until one of the two callbacks closes the window.
            view.ShowDialog();
        }

        /// <summary>
        /// 宛先リストの 「＋」ボタンをクリックしたときの処理を実行します。
        /// </summary>
        void AddAddressTask()
        {
            var config = _applicationConfigurationRepository.Get();
            // Once the configured maximum is reached, the click does nothing: with a maximum of 10
            // and 10 rows present, no row is added. A blank row also counts toward the limit.
            if (AddressList.Count >= config.MaxSendAddressListSize)
            {
                return;
            }

            // New rows get "JA", one of the EMailLangs keys, as their third argument.
            AddressList.Add(new AddressViewModel("", "", "JA"));
        }

        /// <summary>
        /// 宛先リストの 「×」ボタンをクリックしたときの処理を実行します。
        /// </summary>
        /// <param name="id">削除対象行の ID</param>
        void RemoveAddressTask(string id)
        {
            // Single throws unless exactly one row carries the id, so row ids in the list have to
            // be unique.
            var selectedItem = AddressList.Single(address => address.Id.Value == id);
            // Removing the last row would leave the grid without an input line, so the list is
            // reset to one blank row instead; the item found above is not used on this path.
            if (AddressList.Count <= 1)
            {
                AddressList.Clear();
                AddressList.Add(new AddressViewModel("", "", ""));
                return;
            }

            AddressList.Remove(selectedItem);
        }

        /// <summary>
        /// ドロップされたファイルの処理を実行します。
        /// </summary>
        /// <param name="e">マウスイベント引数</param>
        void DropFilesTask(DragEventArgs e)
        {
            // A drop that carries no file paths is ignored without setting an error message.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            SetToFileList(files);
        }

        /// <summary>
        /// 「ファイル選択」リンクをクリックしたときの処理を実行します。
        /// </summary>
        void SelectFilesTask()
        {
            var dialog = new CommonOpenFileDialog { Multiselect = true };
            // Cancelling the dialog leaves the file list and the error text unchanged.
            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }

            SetToFileList(dialog.FileNames);
        }

        /// <summary>
        /// ファイルリストにファイルを設定を行います。
        /// </summary>
        /// <param name="fileNames">設定対象のファイルパスの配列</param>
        void SetToFileList(IEnumerable<string> fileNames)
        {
            // The previous error is cleared first so that a successful add does not leave an old
            // message on screen.
            FileDropErrorText.Value = "";

            var appConfig = _applicationConfigurationRepository.Get();
            var filesInfo = FileUtils.GetFilesInfo(fileNames);

            // The whole batch is checked against the configured maximum together with the number
            // of files already listed. FileUtils.Validate decides the exact rules, and a failure
            // adds none of the batch.
            var isValidated = FileUtils.Validate(filesInfo, appConfig.MaxSendFilesListSize, FileList.Count, out string message);
            if (!isValidated)
            {
                FileDropErrorText.Value = message;
                return;
            }

            foreach (var file in filesInfo)
            {
                FileList.Add(new FileViewModel(file.Path, file.Size));
            }
        }

        /// <summary>
        /// ファイルリストの 「×」ボタンをクリックしたときの処理を実行します。
        /// </summary>
        /// <param name="id">削除対象行の ID</param>
        void RemoveFileTask(string id)
        {
            // As with addresses, Single needs exactly one file row with the id. No blank row is
            // restored, because an empty file list is only rejected at send time by
            // ValidateViewModelBeforeSendConfirm.
            var selectedItem = FileList.Single(address => address.Id.Value == id);
            FileList.Remove(selectedItem);
        }

        /// <summary>
        /// 「リセット」ボタンをクリックしたときの処理を実行します。
        /// </summary>
        async Task ResetTaskAsync()
        {
            var resetView = new ConfirmView()
            {
                DataContext = new ConfirmViewModel(Resources.SendView_ConfirmReset)
            };
            // The confirmation is shown in the RootDialog host; the reset itself happens in
            // ResetClosingEventHandler when that dialog closes.
            await _dialogOpener.Show(resetView, "RootDialog", null, ResetClosingEventHandler);
        }

        /// <summary>
        /// 「ファイル送信」ダイアログが閉じられる時に発生するイベントのハンドラです。
        /// 全ての入力フィールドが初期状態に戻り、ダイアログが閉じられます。
        /// </summary>
        /// <param name="sender">イベント発行元</param>
        /// <param name="eventArgs">DialogClosingEventArgs インスタンス</param>
        void ResetClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
            // Only an explicit false cancels. True, null or any non-bool parameter lets the reset
            // run, so closing the dialog with no parameter also clears the form.
            if (eventArgs.Parameter is bool b && !b)
            {
                return;
            }

            // Restores the same single blank recipient row that the constructor creates.
            AddressList.Clear();
            AddressList.Add(new AddressViewModel("", "", ""));

            FileList.Clear();

            // The text of both messages is cleared, but the expanded state of the approver area is
            // left as it is.
            MessageToDestination.Value = "";
            MessageToApprover.Value = "";

            FileDropErrorText.Value = "";
        }

        /// <summary>
        /// 「送信内容の確認」ボタンをクリックしたときの処理を実行します。
        /// </summary>
        async Task SendConfirmTaskAsync()
        {
            // 送信前の Validation
            var errors = ValidateViewModelBeforeSendConfirm();
            if (errors.Count > 0)
            {
                // Each error becomes one bulleted line; errors A and B give " * A" and " * B"
                // joined by a CRLF.
                var message = string.Join("\r\n", errors.Select(e => $" * {e}"));
                var errorView = new ErrorView()
                {
                    DataContext = new ErrorViewModel(message,
                        () =>
                        {
                            // The error dialog's close action closes the same RootDialog host it
                            // was shown in.
                            _dialogOpener.Close("RootDialog");
                        })
                };
                await _dialogOpener.Show(errorView, "RootDialog", null, null);
                // Nothing is sent, and no confirmation window opens, while any check fails.
                return;
            }

            // 送信内容の確認画面
            var view = new SendConfirmView();
            // The first callback runs when the user confirms: it closes the window and opens a
            // spinner in RootDialog whose opened handler, SendOpenedEventHandler, performs the
            // upload. The second callback only closes the window.
            var viewModel =
                new SendConfirmViewModel(_applicationConfigurationRepository, async () =>
                {
                    view.Close();
                    await _dialogOpener.Show(new SpinnerView(), "RootDialog", SendOpenedEventHandler, null);
                },
                () =>
                {
                    view.Close();
                })
                {
                    // Only rows with an e-mail address are shown and counted, so blank input rows
                    // never reach the confirmation screen; the file list is copied with ToList and
                    // the totals are read as their current values.
                    AddressList = AddressList.Where(e => !string.IsNullOrEmpty(e.EMailAddress.Value)).ToList(),
                    AddressListTotalCount = AddressList.Count(e => !string.IsNullOrEmpty(e.EMailAddress.Value)),
                    FileList = FileList.ToList(),
                    FileListTotalCount = FileListTotalCount.Value,
                    FileListTotalSize = FileListTotalSize.Value
                };
            viewModel.MessageToDestination.Value = MessageToDestination.Value;
            viewModel.MessageToApprover.Value = MessageToApprover.Value;
            // The confirmation screen receives the same expanded flag that SendOpenedEventHandler
            // later uses to decide whether the approver message is sent.
            viewModel.MessageToApproverVisibled.Value = IsMessageToApproverExpanded.Value;
            view.DataContext = viewModel;
            ElementHost.EnableModelessKeyboardInterop(view);
            // Blocks until one of the callbacks closes the window.
            view.ShowDialog();
        }

        /// <summary>
        /// ファイルの送信中ダイアログが開かれた時に発生するイベントのハンドラです。
        /// </summary>
        /// <param name="sender">イベント発行元</param>
        /// <param name="eventArgs">DialogOpenedEventArgs インスタンス</param>
        internal void SendOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs)
        {
            // The spinner content is replaced at once by a progress view, so the spinner is
            // visible only until this handler runs.
            var pvm = new ProgressViewModel();
            eventArgs.Session.UpdateContent(new ProgressView() { DataContext = pvm });

            var appConfig = _applicationConfigurationRepository.Get();
            var userConfig = _userConfigurationRepository.Get();

            // MessageToApprover is sent as null when the approver area is collapsed, even if text
            // was typed into it earlier; the chunk size and API domain come from methods that
            // combine the application and user configuration.
            var request = new SendRequest
            {
                AccessToken = userConfig.APIAccessToken,
                MaxChunkSizeBytes = appConfig.GetMaxChunkSizeBytes(userConfig),
                BeginAPIPath = appConfig.APIBeginPath,
                UploadAPIPath = appConfig.APIUploadPath,
                CompleteAPIPath = appConfig.APICompletePath,
                Domain = appConfig.GetAPIDomain(userConfig),
                Proxy = UserConfigurationUtils.GetProxy(userConfig),
                Message = MessageToDestination.Value,
                MessageToApprover = IsMessageToApproverExpanded.Value ? MessageToApprover.Value : null
            };

            // Rows without an e-mail address are skipped, which matches the filter used for the
            // confirmation screen.
            request.Addresses.AddRange(AddressList.Where(a => !string.IsNullOrEmpty(a.EMailAddress.Value)).Select(a =>
                new Address()
                {
                    Name = a.ReceiverName.Value,
                    Email = a.EMailAddress.Value,
                    EmailLang = a.EMailLang.Value
                }));

            request.Files.AddRange(FileList.Select(f =>
                new Domain.Models.APIRequests.File()
                {
                    Path = f.Path.Value,
                    Size = f.Size.Value,
                    Notify = f.IsNotify.Value
                }));

            // The total is the sum of the file sizes; for files of 100, 200 and 300 bytes, the
            // progress view is given 600.
            var totalBytes = request.Files.Select(e => e.Size).Sum();
            pvm.SetTotalBytes(totalBytes);

            // The upload task is not awaited. It is turned into an observable whose results are
            // posted back to the synchronization context captured when this handler runs, so the
            // callbacks can replace the dialog content.
            _apiService.SendAsync(
                request,
                uploadedChunkBytes =>
                {
                    // Each progress report passes the reported byte value straight to the progress
                    // view.
                    pvm.SetCurrentBytes(uploadedChunkBytes);
                }
            ).ToObservable()
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(
                res =>
                {
                    // A result that reports errors replaces the progress view with an error list;
                    // closing that list closes the session with false as its parameter.
                    if (res.HasErrors)
                    {
                        var message = string.Join("\r\n", res.GetErrors().Select(e => $" * {e.Message}"));
                        var errorView = new ErrorView()
                        {
                            DataContext = new ErrorViewModel(message,
                                () =>
                                {
                                    eventArgs.Session.Close(false);
                                })
                        };
                        eventArgs.Session.UpdateContent(errorView);
                        return;
                    }

                    // The completion messages and the QR code image are derived from
                    // res.DownloadPasswordNotificationTo by
                    // CompleteViewModel.GetAppropriateMessages.
                    var (printMessage, eMailMessage, qrCodeImg) =
                        CompleteViewModel.GetAppropriateMessages(res.DownloadPasswordNotificationTo);

                    var completeView = new CompleteView()
                    {
                        DataContext = new CompleteViewModel(Resources.SendView_SendComplete, printMessage,
                            () =>
                            {
                                eventArgs.Session.Close(false);
                            }, qrCodeImg, eMailMessage)
                    };
                    eventArgs.Session.UpdateContent(completeView);
                },
                error =>
                {
                    // An exception from the upload task ends here, and the user sees only a
                    // generic message, not the exception's details.
                    var errorView = new ErrorView()
                    {
                        DataContext = new ErrorViewModel(Resources.Common_UnhandledErrorOccurred,
                            () =>
                            {
                                eventArgs.Session.Close(false);
                            })
                    };
                    eventArgs.Session.UpdateContent(errorView);
                }
            );
        }

        /// <summary>
        /// 出力値に関して送信前の検証を行います。
        /// </summary>
        /// <returns>検証結果</returns>
        internal List<string> ValidateViewModelBeforeSendConfirm()
        {
            // All checks run and add to the list, so one call can return several messages; an
            // empty list lets the confirmation go ahead.
            var errors = new List<string>();

            var config = _applicationConfigurationRepository.Get();

            // Rows with neither field filled are ignored, so blank input rows do not count; a row
            // counts as soon as either the address or the name is set.
            var list = AddressList.Where(e => !string.IsNullOrEmpty(e.EMailAddress.Value) || !string.IsNullOrEmpty(e.ReceiverName.Value)).ToList();
            if (list.Count == 0)
            {
                errors.Add(Resources.SendView_Errors_DestinationMustBeSpecified);
            }
            // For example, one complete row plus one row with only a name gives a list of two, and
            // this error is added.
            if (list.Any(e => string.IsNullOrEmpty(e.EMailAddress.Value) || string.IsNullOrEmpty(e.ReceiverName.Value)))
            {
                errors.Add(Resources.SendView_Errors_AllDestinationFieldsAreRequired);
            }
            // The format check is whatever validation the row's EMailAddress property reports
            // through HasErrors.
            if (list.Any(e => e.EMailAddress.HasErrors))
            {
                errors.Add(Resources.SendView_Errors_EnteredDestinationIncorrect);
            }
            // Checked again here because rows from Outlook or the address book are added without
            // the limit that AddAddressTask applies.
            if (list.Count > config.MaxSendAddressListSize)
            {
                errors.Add(string.Format(Resources.SendView_Errors_MaxSendAddressListSizeExceeded, config.MaxSendAddressListSize));
            }

            if (FileList.Count == 0)
            {
                errors.Add(Resources.SendView_Errors_SendFileMustBeSpecified);
            }
            // Also checked again, using the same resource message as the file validation in the
            // domain layer.
            if (FileList.Count > config.MaxSendFilesListSize)
            {
                errors.Add(string.Format(Domain.Properties.Resources.FileValidationService_Validate_MaxFilesCountExceeded, config.MaxSendFilesListSize));
            }

            return errors;
        }
    }
}
