/*
 * Supplies the confirmation text a confirm dialog binds to, either the generic confirm text from
 * the resources or a message chosen by the caller.
 */
namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.Dialogs;

using Properties;
using Reactive.Bindings;

internal class ConfirmViewModel : ViewModelBase
{
    //###################################################################
    #region //// 公開WPFバインドプロパティ
    //###################################################################
    // 確認メッセージ
    public ReactivePropertySlim<string> ConfirmText { get; } = new();
    #endregion

    //###################################################################
    #region //// 公開メソッド
    //###################################################################
    /// <summary>
    /// デフォルトコンストラクタ
    /// </summary>
    public ConfirmViewModel()
    {
        ConfirmText.Value = Resources.Common_Confirm;
    }

    /// <summary>
    /// 確認メッセージを指定するコンストラクタ
    /// </summary>
    /// <param name="confirmText">確認メッセージ</param>
    public ConfirmViewModel(string confirmText)
    {
        // The given text is shown as it is, with no fallback to the default resource text for null
        // or empty input.
        ConfirmText.Value = confirmText;
    }
    #endregion
}
