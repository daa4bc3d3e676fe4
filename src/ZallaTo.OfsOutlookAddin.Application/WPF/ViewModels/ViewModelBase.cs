using Reactive.Bindings;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels
{
    /// <summary>
    /// ビューモデルの基底クラスです。ビューは読み込まれたときに OnLoadedCommand を実行します。
    /// </summary>
    internal abstract class ViewModelBase
    {
        /// <summary>
        /// The base class never sets this. A derived view model sets it once its own load work is
        /// done.
        /// </summary>
        public ReactivePropertySlim<bool> IsLoaded { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// The views run this on Loaded and skip it when it is null.
        /// </summary>
        public AsyncReactiveCommand OnLoadedCommand { get; protected set; }
    }
}
