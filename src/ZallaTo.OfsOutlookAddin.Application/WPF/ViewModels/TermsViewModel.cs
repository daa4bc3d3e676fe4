/*
 * Backs the terms-of-use view, where the user must open both the service terms link and the
 * privacy policy link before the agreement command can run. Each open command raises its clicked
 * flag, then opens the URL read fresh from the application configuration. LoadedTaskAsync loads
 * the URLs and the stored agreement, treats an earlier agreement as both links already opened, and
 * sets IsLoaded last. IsLoaded, together with a not-yet-agreed state, turns on the attention
 * snackbar. SaveAgreeTermsTaskAsync writes the checkbox state into the user configuration, which
 * SubWindowViewModel reads to decide which tabs can be opened.
 */
using ZallaTo.OfsOutlookAddin.Domain.Services;
using ZallaTo.OfsOutlookAddin.Infrastructure.Models;
using ZallaTo.OfsOutlookAddin.Infrastructure.Repositories;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Threading.Tasks;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels
{
    internal class TermsViewModel : ViewModelBase
    {
        /// <summary>
        /// アプリケーション設定リポジトリ
        /// </summary>
        private readonly IApplicationConfigurationRepository _applicationConfigurationRepository;
        /// <summary>
        /// ユーザー設定リポジトリ
        /// </summary>
        private readonly IUserConfigurationRepository _userConfigurationRepository;
        /// <summary>
        /// URLオープナー
        /// </summary>
        private readonly IURLOpener _urlOpener;
        /// <summary>
        /// スナックバー表示フラグ
        /// </summary>
        public ReactiveProperty<bool> SnackbarActive { get; }
        /// <summary>
        /// ロゴ
        /// </summary>
        public ReactivePropertySlim<System.Windows.Media.Imaging.BitmapSource> Logo { get; } = new ReactivePropertySlim<System.Windows.Media.Imaging.BitmapSource>()
        {
            Value = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.logo.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions())
        };

        /// <summary>
        /// スナックバー表示テキスト
        /// </summary>
        public ReactivePropertySlim<string> SnackbarText { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// 利用規約同意ボタン押下
        /// </summary>
        public ReactivePropertySlim<bool> IsCheckedAgreeTerms { get; } = new ReactivePropertySlim<bool>(false) { Value = false };

        /// <summary>
        /// サービス利用規約URL
        /// </summary>
        public ReactivePropertySlim<string> ServiceTermsURL { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// プライバシーポリシーURL
        /// </summary>
        public ReactivePropertySlim<string> PrivacyPolicyURL { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// サービス利用規約ボタンが一度でも押されたかどうか
        /// </summary>
        public ReactivePropertySlim<bool> IsServiceTermsClicked { get; } = new ReactivePropertySlim<bool>(false) { Value = false };

        /// <summary>
        /// Does for the privacy policy link what IsServiceTermsClicked does for the service terms;
        /// this class only ever sets it to true.
        /// </summary>
        public ReactivePropertySlim<bool> IsPrivacyPolicyClicked { get; } = new ReactivePropertySlim<bool>(false) { Value = false };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="applicationConfigurationRepository"></param>
        /// <param name="userConfigurationRepository"></param>
        /// <param name="urlOpener"></param>
        public TermsViewModel
            (
                IApplicationConfigurationRepository applicationConfigurationRepository,
                IUserConfigurationRepository userConfigurationRepository,
                IURLOpener urlOpener
            )
        {
            _applicationConfigurationRepository = applicationConfigurationRepository;
            _userConfigurationRepository = userConfigurationRepository;
            _urlOpener = urlOpener;

            // True only while the view is loaded and the terms are not agreed. Ticking the
            // checkbox hides the snackbar, and unticking it shows the snackbar again.
            SnackbarActive = new[] { IsLoaded, IsCheckedAgreeTerms.Inverse() }.CombineLatestValuesAreAllTrue().ToReactiveProperty();

            SnackbarText.Value = Properties.Resources.TermsView_AgreeTermsAttention;

            OnLoadedCommand = new AsyncReactiveCommand().WithSubscribe(LoadedTaskAsync);
            OnOpenPrivacyPolicyCommand = new AsyncReactiveCommand().WithSubscribe(OpenPrivacyPolicyTaskAsync);
            OnOpenServiceTermsCommand = new AsyncReactiveCommand().WithSubscribe(OpenServiceTermsTaskAsync);

            // サービス利用規約とプライバシーポリシー両方ともに一度開いていないと、利用規約に同意できないようにする
            OnChangeAgreeTermsCommand = new AsyncReactiveCommand(new[] { IsServiceTermsClicked, IsPrivacyPolicyClicked }.CombineLatestValuesAreAllTrue()).WithSubscribe(SaveAgreeTermsTaskAsync);
        }

        /// <summary>
        /// プライバシーポリシー押下
        /// </summary>
        public AsyncReactiveCommand OnOpenPrivacyPolicyCommand { get; }

        /// <summary>
        /// 利用規約リンク押下
        /// </summary>
        public AsyncReactiveCommand OnOpenServiceTermsCommand { get; }

        /// <summary>
        /// 利用規約同意変更
        /// </summary>
        public AsyncReactiveCommand OnChangeAgreeTermsCommand { get; }

        /// <summary>
        /// IsLoaded is set last, so the snackbar condition sees the stored agreement instead of the
        /// initial false value.
        /// </summary>
        private async Task LoadedTaskAsync()
        {

            // アプリケーション設定
            var ac = await _applicationConfigurationRepository.GetAsync();
            
            // ユーザー設定
            var userConfiguration = await _userConfigurationRepository.GetAsync();

            ServiceTermsURL.Value = ac.ServiceTermsURLDefault;
            PrivacyPolicyURL.Value = ac.PrivacyPolicyURLDefault;
            IsCheckedAgreeTerms.Value = userConfiguration.TermsChecked;
            // A user who agreed earlier counts as having opened both documents, so they can change
            // the agreement without reopening the links.
            if (IsCheckedAgreeTerms.Value)
            {
                IsServiceTermsClicked.Value = true;
                IsPrivacyPolicyClicked.Value = true;
            }


            IsLoaded.Value = true;
        }

        /// <summary>
        /// プライバシーポリシー押下
        /// </summary>
        /// <returns></returns>
        private async Task OpenPrivacyPolicyTaskAsync()
        {
            // The flag is raised before the configuration fetch, so it records the click itself.
            // The URL opened comes from the configuration again, not from the PrivacyPolicyURL
            // property.
            IsPrivacyPolicyClicked.Value = true;

            // アプリケーション設定の取得
            var ac = await _applicationConfigurationRepository.GetAsync();
            var url = ac.PrivacyPolicyURLDefault;
            _urlOpener.Open(url);
        }

        /// <summary>
        /// 利用規約リンク押下
        /// </summary>
        /// <returns></returns>
        private async Task OpenServiceTermsTaskAsync()
        {

            // Follows the same steps as the privacy policy command, for the service terms flag and
            // URL.
            IsServiceTermsClicked.Value = true;

            // アプリケーション設定の取得
            var ac = await _applicationConfigurationRepository.GetAsync();
            var url = ac.ServiceTermsURLDefault;
            _urlOpener.Open(url);
        }

        /// <summary>
        /// 利用規約同意 変更
        /// </summary>
        /// <returns></returns>
        private async Task SaveAgreeTermsTaskAsync()
        {

            // Saves whatever the checkbox holds at this moment, so both agreeing and withdrawing
            // are stored. This method changes only TermsChecked in the reloaded user
            // configuration.
            var userConfiguration = await _userConfigurationRepository.GetAsync();
            
            // ユーザー設定の保存
            userConfiguration.TermsChecked = IsCheckedAgreeTerms.Value;
            await _userConfigurationRepository.SaveAsync(userConfiguration);
        }
    }
}
