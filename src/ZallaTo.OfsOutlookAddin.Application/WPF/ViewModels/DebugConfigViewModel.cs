/*
 * Backs a debug settings screen that chooses the API domain, overrides the maximum chunk size and
 * switches the UI language. It also has commands that create or delete contact test data through
 * the Outlook service. Loading fills the choice lists from the application configuration and
 * applies any overrides stored in the user configuration. Saving writes those overrides back and
 * sets the default UI culture, and it is enabled only while the chunk size has no validation
 * errors.
 */
using ZallaTo.OfsOutlookAddin.Application.Services;
using ZallaTo.OfsOutlookAddin.Application.ValidationAttributes;
using ZallaTo.OfsOutlookAddin.Infrastructure.Repositories;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels
{
    /// <summary>
    /// 「デバッグ設定」画面の ViewModel クラスです。
    /// </summary>
    internal class DebugConfigViewModel : ViewModelBase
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
        /// Outlook操作の <see cref="IOutlookService"/> のインスタンスです。
        /// </summary>
        private readonly IOutlookService _outlookService;

        #region Bindings Properties:

        /// <summary>
        /// 保存コマンドを取得します。
        /// </summary>
        public AsyncReactiveCommand OnSaveCommand { get; }

        /// <summary>
        /// テストデータ作成コマンドを取得します。
        /// </summary>
        public AsyncReactiveCommand OnCreateTestData { get; }

        /// <summary>
        /// テストデータ削除コマンドを取得します。
        /// </summary>
        public AsyncReactiveCommand OnDeleteTestData { get; }

        /// <summary>
        /// API domain 取得先の一覧を取得します。
        /// </summary>
        public ReactiveCollection<string> ApiDomains { get; } = new();

        /// <summary>
        /// UI 言語の一覧を取得します。
        /// </summary>
        public ReactiveCollection<string> UiLanguages { get; } = new();

        /// <summary>
        /// 取得先のAPI domain の選択値を取得します。
        /// </summary>
        public ReactivePropertySlim<string?> SelectedApiDomain { get; } = new();

        /// <summary>
        /// 「最大チャンクサイズ(Bytes)」の入力値を取得します。
        /// </summary>
        [NumericLongValidation, NumericDoubleRangeValidation(MinValue = 1, MaxValue = 1024 * 1024 * 1024 /* 1GB */)]
        public ReactiveProperty<string?> MaxChunkSizeBytes { get; } = new();

        /// <summary>
        /// UI 言語の選択値
        /// </summary>
        public ReactivePropertySlim<string?> SelectedUILanguage { get; } = new();

        #endregion Bindings Properties:

        /// <summary>
        /// <see cref="DebugConfigViewModel"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="applicationConfigurationRepository">アプリケーション設定の <see cref="IApplicationConfigurationRepository"/> のインスタンスです。</param>
        /// <param name="userConfigurationRepository">ユーザー設定の <see cref="IUserConfigurationRepository"/> のインスタンスです。</param>
        /// <param name="outlookService">Outlook操作の <see cref="IOutlookService"/> のインスタンスです。</param>
        public DebugConfigViewModel(
            IApplicationConfigurationRepository applicationConfigurationRepository,
            IUserConfigurationRepository userConfigurationRepository,
            IOutlookService outlookService)
        {
            _applicationConfigurationRepository = applicationConfigurationRepository;
            _userConfigurationRepository = userConfigurationRepository;
            _outlookService = outlookService;

            // Like the test-data commands, the load command has no enabling condition.
            OnLoadedCommand = new AsyncReactiveCommand().WithSubscribe(LoadedTaskAsync);

            // 「最大チャンクサイズ(Bytes)」バリデーション
            MaxChunkSizeBytes.SetValidateAttribute(() => MaxChunkSizeBytes);

            OnCreateTestData = new AsyncReactiveCommand().WithSubscribe(CreateTestDataTaskAsync);
            OnDeleteTestData = new AsyncReactiveCommand().WithSubscribe(DeleteTestDataTaskAsync);
            // A one-element array is combined, so the save command is enabled exactly while
            // MaxChunkSizeBytes reports no errors.
            OnSaveCommand = new AsyncReactiveCommand(new IObservable<bool>[] { MaxChunkSizeBytes.ObserveHasErrors }.CombineLatestValuesAreAllFalse())
                .WithSubscribe(SaveTaskAsync);
        }

        /// <summary>
        /// ロードコマンド処理を行う非同期メソッドです。
        /// </summary>
        /// <returns>非同期メソッドの状態を表す <see cref="Task"/> オブジェクトです。</returns>
        private async Task LoadedTaskAsync()
        {
            // 設定を取得
            var ac = await _applicationConfigurationRepository.GetAsync();
            // Both configurations are loaded before any list is filled, because the domain and
            // chunk size depend on values from both.
            var uc = await _userConfigurationRepository.GetAsync();

            // API domainの設定
            ApiDomains.Clear();
            // The list always holds three fixed entries in this order, taken from the application
            // configuration.
            ApiDomains.Add(ac.APIDomainDev);
            ApiDomains.Add(ac.APIDomainStg);
            ApiDomains.Add(ac.APIDomainProd);
            // The application default is selected first and replaced only by a non-empty stored
            // override; a null or "" override keeps the default.
            SelectedApiDomain.Value = ac.APIDomainDefault;
            if (!string.IsNullOrEmpty(uc.DebugAPIDomain))
            {
                SelectedApiDomain.Value = uc.DebugAPIDomain;
            }

            // チャンクサイズの設定
            MaxChunkSizeBytes.Value = ac.GetMaxChunkSizeBytes(uc).ToString();

            // UI 言語の設定
            UiLanguages.Clear();
            UiLanguages.Add("ja");
            UiLanguages.Add("en");
            // Only an exact "ja-JP" match selects "ja", so cultures such as "ja" or "en-US" select
            // "en". The selection reflects the current UI culture, not a stored setting.
            if(CultureInfo.CurrentUICulture.Name == "ja-JP")
            {
                SelectedUILanguage.Value = "ja";
            }
            else
            {
                SelectedUILanguage.Value = "en";
            }

            // IsLoaded is set only after every list and value has been filled in.
            IsLoaded.Value = true;
        }

        /// <summary>
        /// 保存コマンド処理を行う非同期メソッドです。
        /// </summary>
        /// <returns>非同期メソッドの状態を表す <see cref="Task"/> オブジェクトです。</returns>
        private async Task SaveTaskAsync()
        {
            // The user configuration is reloaded here so that only the two debug fields below are
            // overwritten.
            var uc = await _userConfigurationRepository.GetAsync();
            uc.DebugAPIDomain = SelectedApiDomain.Value;
            // The value is reset to 0 first, so text that does not parse stores 0. For example,
            // "abc" stores 0 and "4096" stores 4096.
            uc.DebugMaxChunkSizeBytes = 0;
            if (long.TryParse(MaxChunkSizeBytes.Value, out long longResult))
            {
                uc.DebugMaxChunkSizeBytes = longResult;
            }

            // The save here is synchronous, even though the configuration was read asynchronously
            // above.
            _userConfigurationRepository.Save(uc);

            // The language is not written to the user configuration; it only changes the default
            // UI culture for threads. Any choice other than "ja" sets the invariant culture, which
            // is what new CultureInfo("") creates.
            if (SelectedUILanguage.Value == "ja")
            {
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("ja-JP");
            }
            else
            {
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("");
            }
        }

        /// <summary>
        /// テストデータ作成コマンド処理を行う非同期メソッドです。
        /// </summary>
        /// <returns>非同期メソッドの状態を表す <see cref="Task"/> オブジェクトです。</returns>
        private async Task CreateTestDataTaskAsync()
        {
            // This delegates straight to the Outlook service and has no confirmation step or
            // result view.
            await _outlookService.CreateContactItemTestDataAsync();
        }

        /// <summary>
        /// テストデータ削除コマンド処理を行う非同期メソッドです。
        /// </summary>
        /// <returns>非同期メソッドの状態を表す <see cref="Task"/> オブジェクトです。</returns>
        private async Task DeleteTestDataTaskAsync()
        {
            // Like creation, deletion is passed straight to the Outlook service.
            await _outlookService.DeleteContactItemTestDataAsync();
        }
    }
}
