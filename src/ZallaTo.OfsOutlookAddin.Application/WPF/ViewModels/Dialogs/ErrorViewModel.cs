/*
 * Supplies the message and close command for an error dialog. The one-argument constructor shows
 * the generic unhandled-error text from the resources, while the two-argument one takes any
 * message. Both route the close button to the caller's action, so closing behaviour is decided by
 * whoever opens the dialog.
 */
namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.Dialogs;

using Properties;
using Reactive.Bindings;
using System;

/// <summary>
/// エラーダイアログのビューモデルを表示
/// </summary>
internal class ErrorViewModel : ViewModelBase
{
    //###################################################################
    #region //// 公開メソッド
    //###################################################################
    public ErrorViewModel(Action closeAction)
        : this(Resources.Common_UnhandledErrorOccurred, closeAction)
    { }
    #endregion

    //###################################################################
    #region //// 公開WPFバインドプロパティ
    //###################################################################
    // エラーメッセージ
    public ReactivePropertySlim<string> ErrorText { get; } = new();
    #endregion

    //###################################################################
    #region //// 公開WPFバインドコマンド
    //###################################################################
    // 閉じるボタン押下
    public ReactiveCommand CloseCommand { get; } = new();
    #endregion

    //###################################################################
    #region //// 公開メソッド
    //###################################################################
    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="errorText">表示するテキスト</param>
    /// <param name="closeAction">[閉じる]ボタン押下時の動作</param>
    public ErrorViewModel(string errorText, Action closeAction)
    {
        // 値の初期設定
        ErrorText.Value = errorText;
        // Each execution of CloseCommand runs closeAction, and the view model itself closes no
        // window.
        CloseCommand.WithSubscribe(closeAction);
    }
    #endregion
}
