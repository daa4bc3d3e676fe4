/*
 * Holds one editable address row for a data grid, with its address, name and language. The
 * mail-address attribute is bound to its property, so edits are validated. A static helper builds
 * a fresh list of copies with the trailing blank rows removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZallaTo.OfsOutlookAddin.Application.ValidationAttributes;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.DataGrids
{
    class AddressViewModel : ViewModelBase
    {
        public ReactivePropertySlim<string> Id { get; } = new ReactivePropertySlim<string>();

        [MailAddressValidation]
        public ReactiveProperty<string> EMailAddress { get; } = new ReactiveProperty<string>(mode: ReactivePropertyMode.Default | ReactivePropertyMode.IgnoreInitialValidationError);
        public ReactiveProperty<string> ReceiverName { get; } = new ReactiveProperty<string>();
        public ReactiveProperty<string> EMailLang { get; } = new ReactiveProperty<string>();

        public AddressViewModel(string emailAddress, string receiverName, string emailLang)
        {
            // Each instance gets a new GUID, so rows copied by the helper below have different Ids
            // from their sources.
            Id.Value = System.Guid.NewGuid().ToString();
            EMailAddress.Value = emailAddress;
            ReceiverName.Value = receiverName;
            // Only the exact empty string defaults to "JA"; null is kept as null.
            EMailLang.Value = emailLang != "" ? emailLang : "JA";
            // This ties the MailAddressValidation attribute on the property to the
            // ReactiveProperty, so later value changes are checked against it.
            EMailAddress.SetValidateAttribute(() => EMailAddress);
        }

        /// <summary>
        /// Id and EMailLang are left as they are.
        /// </summary>
        public void ClearText()
        {
            EMailAddress.Value = "";
            ReceiverName.Value = "";
        }

        // XXX: 新しいコレクションを返却するのもどうかと思うが、DataGrid 側の挙動に合わせた (CollectionView に入れてもだめ。入れたオブジェクトに対して、DataGrid の表示側が ObservableCOllection の要素として必ず引っかかると思われる。
        // また、DataGrid に同じ要素があるのも変。
        // ObservableCollection は無効。非同期で UI のコレクション操作に skip が発生するので、上手く操作が出来ない。
        public static IEnumerable<AddressViewModel> CreateNewTrailingEmptyElementRemoved(IEnumerable<AddressViewModel> enumerable)
        {
            var target = new List<AddressViewModel>();
            {
                bool nonEmptyFound = false;
                // The scan runs from the last row. Rows are skipped until the first one with
                // content, and after that every row is copied, including blank rows between filled
                // ones.
                foreach (var item in enumerable.Reverse())
                {
                    // A null value gives null, and null != 0 is true, so a null address or name
                    // counts as content. For the rows [A, blank, B, blank, blank], the two
                    // trailing blanks are skipped, B, blank and A are copied, and reversing gives
                    // [A, blank, B].
                    if (item.EMailAddress.Value?.Length != 0
                        || item.ReceiverName.Value?.Length != 0)
                    {
                        nonEmptyFound = true;
                    }
                    if (nonEmptyFound)
                    {
                        target.Add(new AddressViewModel(item.EMailAddress.Value, item.ReceiverName.Value, item.EMailLang.Value));
                    }
                }
            }
            // ソート順を戻す。
            return Enumerable.Reverse(target);
        }
    }
}
