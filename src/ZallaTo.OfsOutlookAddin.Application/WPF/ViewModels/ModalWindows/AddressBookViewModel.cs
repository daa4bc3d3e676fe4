/*
 * Backs the address book window, where the user picks an Outlook contacts folder, browses or
 * searches its contacts and builds a list of recipients. On load it fills the folder combo box, a
 * folder change reloads the contact grid, and a search filters the contacts of the currently
 * selected folder. Both of these read contacts through one OutlookContactsCache, keyed by folder
 * ID. Choosing a contact appends it, or each member of a group, to AddressList, and entries can be
 * removed from it by Id. Decide hands AddressList to the caller's action and Cancel calls the
 * cancel action.
 */
namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.ModalWindows;

using Properties;

using ZallaTo.OfsOutlookAddin.Application.Services;
using ZallaTo.OfsOutlookAddin.Application.Services.OutlookItems;
using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.DataGrids;
using ZallaTo.OfsOutlookAddin.Infrastructure.Repositories;

using Reactive.Bindings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;

internal class AddressBookViewModel : ViewModelBase
{
    //###################################################################
    #region //// インスタンス変数
    //###################################################################
    private readonly IApplicationConfigurationRepository _applicationConfigurationRepository;
    private readonly IOutlookService _outlookService;
    /// <summary>
    /// Created here over the same Outlook service, so every contact lookup in this window goes
    /// through this one instance.
    /// </summary>
    private readonly OutlookContactsCache _outlookContactsCache;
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
    // チェック：すべてのカラムを検索
    public ReactivePropertySlim<bool> AllColumnsChecked { get; } = new(false) { Value = true };
    // チェック：表示名のみを検索
    public ReactivePropertySlim<bool> NameOnlyChecked { get; } = new(false) { Value = false };
    // 検索文字列
    public ReactivePropertySlim<string> SearchText { get; } = new();
    // アドレス帳コンボボックス選択アイテムのID
    public ReactivePropertySlim<string> SelectedAddressBookFolderID { get; } = new();
    // アドレス帳コンボボックス用アイテムリスト
    public ReactiveCollection<OutlookContactsFolder> AddressBookList { get; } = new();
    // アドレス帳データグリッド用Viewモデルリスト
    public ReactiveCollection<OutlookContactViewModel> OutlookContactList { get; } = new();
    // アドレス帳データグリッド選択アイテム
    public ReactivePropertySlim<OutlookContactViewModel> SelectedOutlookContact { get; } = new(null);
    // アドレス帳更新中
    public ReactivePropertySlim<bool> IsOutlookContractsUpdating { get; } = new(false) { Value = false };
    // 宛先データグリッド用Viewモデルリスト
    public ReactiveCollection<AddressViewModel> AddressList { get; } = new();
    #endregion

    //###################################################################
    #region //// 公開WPFバインドコマンド
    //###################################################################
    public AsyncReactiveCommand<SelectionChangedEventArgs> OnAddressBookListSelectionChangedCommand { get; }
    public AsyncReactiveCommand OnSearchCommand { get; }
    public ReactiveCommand<object> OnSelectOutlookContactCommand { get; }
    public ReactiveCommand<string> OnRemoveAddressCommand { get; }
    public ReactiveCommand OnDecideCommand { get; }
    public ReactiveCommand OnCancelCommand { get; }
    #endregion

    //###################################################################
    #region //// 公開メソッド
    //###################################################################
    public AddressBookViewModel
    (
        IApplicationConfigurationRepository applicationConfigurationRepository,
        IOutlookService outlookService,
        Action<ReactiveCollection<AddressViewModel>> decideAction,
        Action cancelAction
    )
    {
        _applicationConfigurationRepository = applicationConfigurationRepository;
        _outlookService = outlookService;
        _outlookContactsCache = new OutlookContactsCache(_outlookService);

        // Assigns the inherited OnLoadedCommand, so the folder list and the title are filled when
        // the view raises it.
        OnLoadedCommand = new AsyncReactiveCommand()
                              .WithSubscribe(LoadedTaskAsync);

        OnAddressBookListSelectionChangedCommand = new AsyncReactiveCommand<SelectionChangedEventArgs>()
                                                       .WithSubscribe(AddressBookListSelectionChangedTaskAsync);

        OnSearchCommand = new AsyncReactiveCommand()
                              .WithSubscribe(SearchCommandTaskAsync);

        OnSelectOutlookContactCommand = new ReactiveCommand<object>()
                                            .WithSubscribe(SelectOutlookContactCommandTask);

        OnRemoveAddressCommand = new ReactiveCommand<string>()
                                     .WithSubscribe(RemoveAddressTask);

        // Passes the live AddressList collection itself, not a snapshot, and a null decide or
        // cancel action turns the command into a no-op.
        OnDecideCommand = new ReactiveCommand()
                              .WithSubscribe(() => decideAction?.Invoke(AddressList));

        OnCancelCommand = new ReactiveCommand()
                              .WithSubscribe(() => cancelAction?.Invoke());
    }
    #endregion

    //###################################################################
    #region //// プライベートメソッド
    //###################################################################
    private async Task LoadedTaskAsync()
    {
        // Configuration is read first because the title ends with its environment display text,
        // after the form title and the executing assembly version in parentheses.
        var appConfigDto = await _applicationConfigurationRepository.GetAsync();

        // タイトルバー
        WindowTitle.Value = Resources.OfsForm_Title +
                            $" (ver {Assembly.GetExecutingAssembly().GetName().Version}) " +
                            $"{appConfigDto.EnvDisp}";

        // アドレス帳一覧の初期化
        var addressBookFolderList = await _outlookService.GetAddressBookListAsync();
        // The first folder becomes the selected ID before the list is filled, so a search right
        // after load has a folder to read; the list must hold at least one folder or the index
        // throws.
        SelectedAddressBookFolderID.Value = addressBookFolderList[0].ID;
        foreach (var item in addressBookFolderList)
        {
            AddressBookList.Add(item);
        }
    }

    /// <summary>
    /// Runs on every selection change of the folder combo box, and the event source must be a
    /// ComboBox whose selected item is an OutlookContactsFolder, or the casts throw.
    /// IsOutlookContractsUpdating is true while the contacts load.
    /// </summary>
    private async Task AddressBookListSelectionChangedTaskAsync(SelectionChangedEventArgs eargs)
    {
        // 更新中へ
        IsOutlookContractsUpdating.Value = true;

        // 選択アドレス帳の取得
        var selectedAddressBookFolderItem = (OutlookContactsFolder)((ComboBox)eargs.Source).SelectedItem;

        // 選択アドレス帳ID
        SelectedAddressBookFolderID.Value = selectedAddressBookFolderItem.ID;

        // アドレス帳一覧
        var addressBookInfoList = await _outlookContactsCache.GetContactItemListAsync(selectedAddressBookFolderItem.ID);

        // OutlookContactのコレクションのクリア
        OutlookContactList.Clear();
        // The grid is rebuilt from the whole folder, so any earlier search filter is dropped when
        // the folder changes.
        foreach (var item in addressBookInfoList)
        {
            OutlookContactList.Add(new OutlookContactViewModel(item.EMailAddress,
                                                               item.Name,
                                                               item.DispName,
                                                               item.IsGroup,
                                                               item.GroupMembers));
        }

        // 更新中解除
        IsOutlookContractsUpdating.Value = false;
    }

    private async Task SearchCommandTaskAsync()
    {
        // 探索対象リストの取得
        var selectedAddressBookFolderID = SelectedAddressBookFolderID.Value;
        // Uses the folder ID kept by load and by selection change, not the combo box itself.
        var addressBookInfoList = await _outlookContactsCache.GetContactItemListAsync(selectedAddressBookFolderID);

        // 検索文字列と表示名のみフラグ
        var searchText = SearchText.Value;
        var nameOnly = NameOnlyChecked.Value;

        // 絞込み
        IEnumerable<OutlookContactViewModel> outlookSearchs =
            addressBookInfoList.Where(e => e.ContainsInAnyProp(searchText, nameOnly))
                               .Select(x => new OutlookContactViewModel(x.EMailAddress,
                                                                        x.Name,
                                                                        x.DispName,
                                                                        x.IsGroup,
                                                                        x.GroupMembers));

        // OutlookContactsのコレクション更新
        OutlookContactList.Clear();
        // The query is deferred, so filtering and wrapping happen during this loop, after the grid
        // has been cleared.
        foreach (var item in outlookSearchs)
        {
            OutlookContactList.Add(item);
        }
    }

    /*
     * アドレス帳から宛先一覧へ追加する
     */
    private void SelectOutlookContactCommandTask(object addrGrid)
    {
        // Nothing happens when no contact row is selected.
        if (SelectedOutlookContact.Value == null)
        {
            return;
        }

        // スクロールバーを下へ
        var grid = addrGrid as DataGrid;
        // The parameter is expected to be a DataGrid, and its first visual child is taken as the
        // border decorator that holds the ScrollViewer, which is scrolled to the bottom. Any other
        // object, or a different template, skips the scrolling and the contact is still added.
        if (grid != null)
        {
            if (VisualTreeHelper.GetChild(grid, 0) is Decorator border)
            {
                if (border.Child is ScrollViewer scroll)
                {
                    scroll.ScrollToBottom();
                }
            }
        }

        // 選択対象の取得
        var item = SelectedOutlookContact.Value;

        // 宛先一覧への追加
        if (!item.IsGroup.Value)
        {
            // A single contact adds one address with the language key JA, which is one of the
            // EMailLangs keys.
            AddressList.Add(new AddressViewModel(item.EMailAddress.Value,
                                                 item.Name.Value,
                                                 "JA"));
        }
        else
        {
            // A group is expanded, so each member is added with JA and the group entry itself is
            // not added. No duplicate check is made, so choosing the same contact twice adds it
            // twice.
            foreach (var member in item.GroupMembers)
            {
                AddressList.Add(new AddressViewModel(member.EMailAddress,
                                                     member.Name,
                                                     "JA"));
            }
        }
    }

    private void RemoveAddressTask(string id)
    {
        // Single requires exactly one address with this Id, and no match or several matches make
        // it throw.
        var addressGridItem = AddressList.Single(address => address.Id.Value == id);
        AddressList.Remove(addressGridItem);
    }
    #endregion
}
