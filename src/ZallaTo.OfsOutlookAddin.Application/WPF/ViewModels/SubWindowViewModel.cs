/*
 * Drives a sub-window that shows one child view model at a time, chosen by tab. A selection
 * arrives as a string index through OnViewSelectedCommand. That command reads the user
 * configuration on every call and lets only the terms view through until the terms are accepted,
 * then passes the tab kind to SetContent. SetContent swaps Content and SubTitle, creating each
 * child view model through its Lazy on first use, or opens the manual URL instead of showing a
 * view. LoadedTaskAsync fills the window title, manual URL and debug flag from the application
 * configuration, and the manual tab relies on that URL.
 */
using System;
using System.Threading.Tasks;
using ZallaTo.OfsOutlookAddin.Infrastructure.Repositories;
using Reactive.Bindings;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels
{
    internal class SubWindowViewModel : ViewModelBase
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
        private readonly Domain.Services.IURLOpener _urlOpener;

        /// <summary>
        /// 送信ビュー
        /// </summary>
        internal Lazy<SendViewModel> SendViewModelLazy { get; set; }

        /// <summary>
        /// 設定ビュー
        /// </summary>
        internal Lazy<ConfigurationViewModel> ConfigurationViewModelLazy { get; set; }

        /// <summary>
        /// 利用規約ビュー
        /// </summary>
        internal Lazy<TermsViewModel> TermsViewModelLazy { get; set; }

        /// <summary>
        /// デバッグ設定ビュー
        /// </summary>
        internal Lazy<DebugConfigViewModel> DebugConfigViewModelLazy { get; set; }

        /// <summary>
        /// デバッグモードかどうか
        /// </summary>
        public ReactivePropertySlim<bool> IsDebugMode { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// ウィンドウタイトル
        /// </summary>
        public ReactivePropertySlim<string> WindowTitle { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// サブタイトル
        /// </summary>
        public ReactivePropertySlim<string> SubTitle { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// 表示コンテンツ
        /// </summary>
        public ReactivePropertySlim<ViewModelBase> Content { get; } = new ReactivePropertySlim<ViewModelBase>();

        /// <summary>
        /// マニュアルリンク押下
        /// </summary>
        public AsyncReactiveCommand OnManualLinkClickCommand { get; }

        /// <summary>
        /// サービスマニュアルURL
        /// </summary>
        public ReactivePropertySlim<string> ServiceManualURL { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// 画面が選択された
        /// </summary>
        public AsyncReactiveCommand<string> OnViewSelectedCommand { get; }

        /// <summary>
        /// 選択済みのタブリスト
        /// </summary>
        public ReactivePropertySlim<bool[]> SelectedTabList { get; } = new ReactivePropertySlim<bool[]>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="applicationConfigurationRepository"></param>
        /// <param name="userConfigurationRepository"></param>
        /// <param name="urlOpener"></param>
        public SubWindowViewModel
            (
                IApplicationConfigurationRepository applicationConfigurationRepository,
                IUserConfigurationRepository userConfigurationRepository,
                Domain.Services.IURLOpener urlOpener
            )
        {
            _applicationConfigurationRepository = applicationConfigurationRepository;
            _userConfigurationRepository = userConfigurationRepository;
            _urlOpener = urlOpener;

            // One flag per tab. SetContent indexes this array by the tab kind's integer value, so
            // any TabKind that reaches it must map to 0 through 4, or the write throws
            // IndexOutOfRangeException.
            SelectedTabList.Value = new bool[5];

            OnLoadedCommand = new AsyncReactiveCommand().WithSubscribe(LoadedTaskAsync);
            // The string parameter is the tab's numeric index, and int.Parse throws
            // FormatException on non-numeric text. The user configuration is read fresh on each
            // selection, so an agreement saved from the terms view takes effect on the next click.
            OnViewSelectedCommand = new AsyncReactiveCommand<string>().WithSubscribe(async (index) =>
            {
                // 利用規約未同意の場合、利用規約画面以外へ遷移させない
                var userConfiguration = await _userConfigurationRepository.GetAsync();
                TabKind tabKind = (TabKind)int.Parse(index);
                
                // For example, with TermsChecked false, choosing the send view returns here and
                // Content keeps its current view, while choosing the terms view still goes on to
                // SetContent.
                if (!userConfiguration.TermsChecked && tabKind != TabKind.TermsView)
                {
                    return;
                }

                SetContent(tabKind);
            });
        }

        /// <summary>
        /// 画面設定
        /// </summary>
        /// <param name="tabKind"></param>
        public void SetContent(TabKind tabKind)
        {
            // The flag is set before the switch and nothing here clears it, so it marks every tab
            // ever selected, including the manual tab.
            SelectedTabList.Value[(int)tabKind] = true;
            switch (tabKind)
            {
                case TabKind.SendView:
                    SubTitle.Value = Properties.Resources.SendView_Title;
                    // Reading Lazy.Value builds the child view model on its first selection and
                    // reuses it afterwards. Each Lazy property must be assigned before its tab is
                    // chosen.
                    Content.Value = SendViewModelLazy.Value;
                    break;
                // The manual tab opens ServiceManualURL outside the window and leaves Content and
                // SubTitle unchanged, so the previous view stays visible.
                case TabKind.ManualView:
                    _urlOpener.Open(ServiceManualURL.Value);
                    break;
                case TabKind.ConfigurationView:
                    SubTitle.Value = Properties.Resources.ConfigurationView_Title;
                    Content.Value = ConfigurationViewModelLazy.Value;
                    break;
                case TabKind.TermsView:
                    SubTitle.Value = Properties.Resources.TermsView_Title;
                    Content.Value = TermsViewModelLazy.Value;
                    break;
                case TabKind.DebugConfigView:
                    SubTitle.Value = Properties.Resources.DebugConfigView_Title;
                    Content.Value = DebugConfigViewModelLazy.Value;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ロードされた
        /// </summary>
        /// <returns></returns>
        private async Task LoadedTaskAsync()
        {

            // アプリケーション設定
            var applicationConfiguration = await _applicationConfigurationRepository.GetAsync();

            WindowTitle.Value = Properties.Resources.OfsForm_Title + $" (ver {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}) " + applicationConfiguration.EnvDisp;
            ServiceManualURL.Value = applicationConfiguration.ServiceManualURLDefault;
            IsDebugMode.Value = applicationConfiguration.IsDebugMode;

        }
    }
}
