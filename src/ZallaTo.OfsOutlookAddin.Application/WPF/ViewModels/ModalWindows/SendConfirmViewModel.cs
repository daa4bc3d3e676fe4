/*
 * Backs the send confirmation window, which shows the recipients and files about to be sent and
 * enables sending only after the user ticks each confirmation check. The caller fills the address
 * and file lists and their totals directly through plain properties, while the message texts and
 * the checks are reactive properties bound by the view. Send and cancel both hand off to the
 * caller's actions, and loading sets the window title from configuration.
 */
namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.ModalWindows;

using Properties;

using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.DataGrids;
using ZallaTo.OfsOutlookAddin.Infrastructure.Repositories;

using Reactive.Bindings;

using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.Reflection;

internal class SendConfirmViewModel : ViewModelBase
{
    //###################################################################
    #region //// インスタンス変数
    //###################################################################
    private readonly IApplicationConfigurationRepository _applicationConfigurationRepository;
    #endregion

    //###################################################################
    #region //// 公開プロパティ
    //###################################################################
    public List<AddressViewModel> AddressList { get; set; }
    /// <summary>
    /// These list and total members are auto-properties whose setters raise no change notification,
    /// so values assigned after binding are not pushed to the view by them.
    /// </summary>
    public int AddressListTotalCount { get; set; }

    public List<FileViewModel> FileList { get; set; }
    public int FileListTotalCount { get; set; }
    public string FileListTotalSize { get; set; }
    #endregion

    //###################################################################
    #region //// 公開WPFバインドプロパティ
    //###################################################################
    // 言語区分リスト
    public Dictionary<string, string> EMailLangs { get; } = new()
    {
            { "JA", Resources.EmailLang_JA },
            { "EN", Resources.EmailLang_EN },
            { "ZH", Resources.EmailLang_ZH },
    };

    // ウインドウタイトル
    public ReactivePropertySlim<string> WindowTitle { get; } = new();
    // 送信先へのメッセージ
    public ReactivePropertySlim<string> MessageToDestination { get; } = new();
    // 承認者へのメッセージ
    public ReactivePropertySlim<string> MessageToApprover { get; } = new();
    // 承認者へのメッセージ可視
    public ReactivePropertySlim<bool> MessageToApproverVisibled { get; } = new(true);
    // チェック状態
    public ReactivePropertySlim<bool> AddressListChecked { get; } = new(false);
    /// <summary>
    /// All four checks start false and MessageToApproverVisibled starts true, so sending begins
    /// disabled.
    /// </summary>
    public ReactivePropertySlim<bool> FileListChecked { get; } = new(false);
    public ReactivePropertySlim<bool> MessageToDestinationChecked { get; } = new(false);
    public ReactivePropertySlim<bool> MessageToApproverChecked { get; } = new(false);
    #endregion

    //###################################################################
    #region //// 公開WPFバインドコマンド
    //###################################################################
    public ReactiveCommand OnSendCommand { get; }
    public ReactiveCommand OnCancelCommand { get; }
    #endregion

    //###################################################################
    #region //// 公開メソッド
    //###################################################################
    public SendConfirmViewModel
    (
        IApplicationConfigurationRepository applicationConfigurationRepository,
        Action sendAction,
        Action cancelAction
    )
    {
        _applicationConfigurationRepository = applicationConfigurationRepository;

        // Assigns the inherited OnLoadedCommand, and the title is set only when the view raises
        // it.
        OnLoadedCommand = new AsyncReactiveCommand()
                              .WithSubscribe(LoadedTaskAsync);

        // CanExecute follows the latest value of all five properties, each of which emits its
        // current value on subscribe. While the approver message is visible all four checks must
        // be ticked, and while it is hidden the approver check is ignored. Example: with address,
        // file and destination ticked and approver unticked, hidden gives enabled and visible
        // gives disabled.
        OnSendCommand = AddressListChecked.CombineLatest(FileListChecked,
                                                         MessageToDestinationChecked,
                                                         MessageToApproverChecked,
                                                         MessageToApproverVisibled,
                                                         (address, file, dest, approver, approvervisible) =>
                                                         {
                                                             if (approvervisible)
                                                             {
                                                                 return address && file && dest && approver;
                                                             }
                                                             else
                                                             {
                                                                 return address && file && dest;
                                                             }
                                                         })
                                  .ToReactiveCommand()
                                  .WithSubscribe(() => sendAction?.Invoke());

        // As with send, a null cancel action makes the command do nothing.
        OnCancelCommand = new ReactiveCommand()
                              .WithSubscribe(() => cancelAction?.Invoke());
    }
    #endregion

    //###################################################################
    #region //// プライベートメソッド
    //###################################################################
    private async Task LoadedTaskAsync()
    {
        // Configuration supplies the environment display text that ends the title, after the form
        // title and the executing assembly version.
        var appConfigDto = await _applicationConfigurationRepository.GetAsync();

        // タイトルバー
        WindowTitle.Value = Resources.OfsForm_Title +
                            $" (ver {Assembly.GetExecutingAssembly().GetName().Version}) " +
                            $"{appConfigDto.EnvDisp}";
    }
    #endregion
}
