/*
 * Holds the text, optional image and optional attention note shown by a completion dialog, and
 * wires its close button to an action supplied by the caller. The short constructor falls back to
 * the generic complete title and completed text from the resources, with no image and no attention
 * note. GetAppropriateMessages is static and only maps a password notification target to a
 * message, an attention text and an image, which the caller then passes on to the full
 * constructor.
 */
namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.Dialogs;

using Properties;
using Reactive.Bindings;

internal class CompleteViewModel : ViewModelBase
{
    /// <summary>
    /// Chains to the full constructor with the resource title and text, leaving Image and
    /// CompleteAttention null.
    /// </summary>
    public CompleteViewModel(System.Action closeAction)
        : this(
              Resources.Common_Complete,
              Resources.Common_Completed,
              closeAction
        )
    { }

    //###################################################################
    #region //// 公開WPFバインドプロパティ
    //###################################################################
    // 画像
    public ReactivePropertySlim<System.Windows.Media.Imaging.BitmapSource> Image { get; } = new();
    // タイトル
    public ReactivePropertySlim<string> CompleteTitle { get; } = new();
    // メッセージ
    public ReactivePropertySlim<string> CompleteText { get; } = new();
    // 注意テキスト
    public ReactivePropertySlim<string> CompleteAttention { get; } = new();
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
    public CompleteViewModel
    (
        string completeTitle,
        string completeText,
        System.Action closeAction,
        System.Windows.Media.Imaging.BitmapSource image = null,
        string completeAttention = null
    )
    {
        // 値の初期設定
        CompleteTitle.Value = completeTitle;
        CompleteText.Value = completeText;
        // Each execution of CloseCommand, for example from the close button binding, invokes
        // closeAction.
        CloseCommand.WithSubscribe(closeAction);
        Image.Value = image;
        CompleteAttention.Value = completeAttention;
    }

    /// <summary>
    /// ダウンロードパスワードの通知先毎のメッセージを返す
    /// </summary>
    /// <param name="downloadPasswordNotificationTo">パスワードの通知先</param>
    /// <returns>メッセージと画像</returns>
    public static (string, string, System.Windows.Media.Imaging.BitmapSource)
        GetAppropriateMessages(string downloadPasswordNotificationTo)
    {
        // Matching is exact and case-sensitive, and null or any other value falls through to
        // default.
        switch (downloadPasswordNotificationTo)
        {
            case "Sender":
                // Both known targets return the same attention text and differ only in the message
                // and the bitmap. The bitmap resource is turned into a WPF BitmapSource through
                // its GDI handle, at full size and without cropping.
                return
                (
                    Resources.SendView_Confirm_SenderGonnaSendPass,
                    Resources.SendView_Confirm_SendAttention,
                    System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap
                    (
                        Resources.MobileSenderGonnaSendPass.GetHbitmap(),
                        System.IntPtr.Zero,
                        System.Windows.Int32Rect.Empty,
                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
                    )
                );
            case "Recipients":
                return
                (
                    Resources.SendView_Confirm_OfsGonnaSendPass,
                    Resources.SendView_Confirm_SendAttention,
                    System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap
                    (
                        Resources.MobileOfsGonnaSendPass.GetHbitmap(),
                        System.IntPtr.Zero,
                        System.Windows.Int32Rect.Empty,
                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
                    )
                );
            default:
                // Unknown targets yield empty strings and a null image, and the full constructor
                // accepts a null image as its optional default.
                return ("", "", null);
        }
    }
    #endregion
}
