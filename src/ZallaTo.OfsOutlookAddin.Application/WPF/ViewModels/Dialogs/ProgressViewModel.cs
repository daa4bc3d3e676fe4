/*
 * Tracks transfer progress for a progress dialog: the caller sets the total through SetTotalBytes
 * and then reports the bytes sent so far through SetCurrentBytes. Each report updates a bar value
 * scaled to ProgressMaxValue and a human-readable byte count, while the logo is loaded once from
 * the resources.
 */
namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.Dialogs;

using Properties;
using Reactive.Bindings;
using ZallaTo.OfsOutlookAddin.Domain.Utils;
using System;
using System.Threading;

internal class ProgressViewModel : ViewModelBase
{
    //###################################################################
    #region //// インスタンス変数
    //###################################################################
    private long _totalBytes; // 送信する全バイト数
    private long _currentBytes; // 現在の送信済みのバイト数
    #endregion

    //###################################################################
    #region //// 公開メソッド
    //###################################################################
    public void SetTotalBytes(long totalBytes)
    {
        _totalBytes = totalBytes;
        // Set the total before progress is reported, because the bar is scaled against it.
        TotalBytesValue.Value = StringUtils.ToHumanReadableByteSize(_totalBytes);
    }

    public void SetCurrentBytes(long currentBytes)
    {
        Interlocked.Exchange(ref _currentBytes, currentBytes); // スレッドセーフな方式でアップデートする。
        // While no total has been set, or the total is zero, the bar stays where it is and only
        // the byte text changes.
        if (_totalBytes != 0L)
        {
            // Scales to the range 0 to ProgressMaxValue with integer division, e.g. 500 of 2000
            // bytes gives 500 * 500 / 2000 = 125.
            ProgressValue.Value = (_currentBytes * ProgressMaxValue.Value) / _totalBytes;
        }
        ProgressBytesValue.Value = StringUtils.ToHumanReadableByteSize(_currentBytes);
    }
    #endregion

    //###################################################################
    #region //// 公開WPFバインドプロパティ
    //###################################################################
    // ロゴ画像
    public ReactivePropertySlim<System.Windows.Media.Imaging.BitmapSource> Logo { get; } = new() { Value = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Resources.logo.GetHbitmap(), System.IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()) };
    // プログレスバー
    public ReactivePropertySlim<long> ProgressMaxValue { get; } = new() { Value = 500 };
    public ReactivePropertySlim<long> ProgressValue { get; } = new() { Value = 0L };
    public ReactivePropertySlim<string> ProgressBytesValue { get; } = new();
    public ReactivePropertySlim<string> TotalBytesValue { get; } = new();
    #endregion
}
