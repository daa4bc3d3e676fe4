/*
 * Reads address data out of the running Outlook session: the recipients of the open compose
 * window, the senders or recipients of mail selected in the explorer, and the Outlook address
 * books with their contacts and distribution lists. Most public methods wrap their Outlook work in
 * Task.Run and go through the Application object of the ThisAddIn passed to the constructor.
 * Addresses that may be Exchange ones go through ResolveToSMTPMailAddress. Recipient lists go
 * through ToRawNameAndEmailAddress and ExtractAndFlatten, which expand distribution lists into
 * single (name, address) pairs. Two test helpers create and remove sample contacts that are marked
 * with the company name "Test".
 */
using ZallaTo.OfsOutlookAddin.Application.Services.OutlookItems;
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZallaTo.OfsOutlookAddin.Application.Services
{
    public partial class OutlookService : IOutlookService
    {
        /// <summary>
        /// Every method reaches Outlook through the Application object of this add-in instance.
        /// </summary>
        private readonly ThisAddIn _thisAddIn;

        public OutlookService(ThisAddIn thisAddIn)
        {
            _thisAddIn = thisAddIn;
        }

        /// <summary>
        /// 現在表示しているOutlookの画面から表示してるデータを取得を試みる
        /// 　新規メールの入力画面
        /// </summary>
        public async Task<List<(string name, string mailAddress)>> GetAddressListFromCurrentOutlookContextAsync()
        {
            (var addressList, var succeeded) = await GetRecipientsFromNewMailItemAsync();
            // A failed lookup, where no compose window is active, becomes an empty list, so
            // callers of this method cannot tell a failure from a message that has no recipients.
            return succeeded ? addressList : new List<(string name, string mailAddress)>();
        }

        /// <summary>
        /// 現在開いているアイテムの宛先情報の一覧を取得する
        /// </summary>
        public Task<(List<(string name, string mailAddress)> addressList, bool succeeded)> GetRecipientsFromNewMailItemAsync()
        {
            return Task.Run(() =>
            {
                var addressList = new List<(string name, string mailAddress)>();

                //ActiveInspector は　InspectorWrapperだが、
                //まったく情報がゼロと思われるアプリケーション版とWeb版のウィンドウも拾ってくるため、
                //ActiveWindow が Inspector のものだけに絞り込む

                Inspector activeInspector = _thisAddIn.Application.ActiveInspector();
                // ActiveInspector can return an inspector even while another window has focus, so
                // succeeded is false unless the active window itself is an inspector.
                if (activeInspector == null || !(_thisAddIn.Application.ActiveWindow() is Inspector))
                {
                    return (addressList, false);
                }

                // An inspector that shows an item other than a MailItem still counts as a success,
                // with an empty list.
                var mailItem = activeInspector.CurrentItem as MailItem;
                if(mailItem!=null){
                    addressList.AddRange(ToRawNameAndEmailAddress(mailItem.Recipients));
                }

                return (addressList, true);
            });
        }

        /// <summary>
        /// For each selected mail, if the sender is one of the user's own accounts, the mail's
        /// recipients are returned; otherwise the sender is returned. succeeded is false unless an
        /// explorer is the active window and has a selection.
        /// </summary>
        public async Task<(List<(string name, string mailAddress)> addressList, bool succeeded)> GetSendersFromSelectedMailItemAsync()
        {
            var results = new List<(string name, string mailAddress)>();
            var explorer = _thisAddIn.Application.ActiveExplorer();
            if (explorer == null || !(_thisAddIn.Application.ActiveWindow() is Explorer) || explorer.Selection==null)
            {
                return (results,false);
            }

            // These are the SMTP addresses of the session's accounts, used to recognise mail sent
            // by the user.
            var mailAddressList = await GetAccountMailAddress();

            // Caps the work at 10 selected items. The pre-decrement leaves remaining at 9 on the
            // first item and at 0 on the tenth. On the eleventh it reaches -1, which breaks the
            // loop.
            int remaining = 10;
            foreach(var t in explorer.Selection)
            {
                if (--remaining < 0)
                {
                    break;
                }

                // Items that are not a MailItem, and mail that has no sender or recipients, are
                // skipped but still count towards the cap.
                if (t is MailItem mailItem && mailItem.Sender!=null && mailItem.Recipients!=null)
                {
                    // An EX-type sender address is turned into SMTP so that it can be compared
                    // with the account SMTP addresses.
                    var resolved=this.ResolveToSMTPMailAddress(mailItem.SenderEmailType, mailItem.SenderEmailAddress);
                    if (mailAddressList.Contains(resolved))
                    {
                        results.AddRange(ToRawNameAndEmailAddress(mailItem.Recipients));
                    }
                    else
                    {
                        results.Add((mailItem.SenderName,resolved));
                    }
                }
            }

            return (results,true);
        }

        public Task<List<OutlookContactsFolder>> GetAddressBookListAsync()
        {
            return Task.Run(() =>
            {
                var result = new List<OutlookContactsFolder>();

                // Only lists of type olOutlookAddressList are offered. Their ID is the value that
                // GetContactItemListAsync later matches.
                foreach(AddressList t in _thisAddIn.Application.Session.AddressLists)
                {
                    if (t.AddressListType == OlAddressListType.olOutlookAddressList) {
                        result.Add(new OutlookContactsFolder { ID = t.ID, Type = t.AddressListType, Name = t.Name });
                    }

                }
                return result;
            });
        }

        /// <summary>
        /// Finds the address list by comparing IDs. An unknown ID, or a list with no contacts
        /// folder, gives an empty list.
        /// </summary>
        public Task<List<OutlookContactItem>> GetContactItemListAsync(string folderID)
        {
            return Task.Run(() =>
            {
                var result = new List<OutlookContactItem>();

                var addressLists = _thisAddIn.Application.Session.AddressLists;

                AddressList target = null;
                foreach (AddressList t in addressLists)
                {
                    if (t.ID == folderID)
                    {
                        target = t;
                        break;
                    }
                }

                if (target == null || target.GetContactsFolder() == null)
                {
                    return result;
                }

                foreach (var t in target.GetContactsFolder().Items)
                {
                    // A plain contact becomes one entry, and its first e-mail address is resolved
                    // to SMTP when it is of type EX.
                    if (t is ContactItem ci)
                    {
                        result.Add(new OutlookContactItem
                        {
                            EMailAddress = ResolveToSMTPMailAddress(ci.Email1AddressType,ci.Email1Address),
                            Name = ci.FullName,
                            DispName = ci.Email1DisplayName
                        });
                    }

                    // A distribution list becomes a group entry with an empty address. GetMember
                    // indexes from 1, so the loop runs from 1 to MemberCount inclusive. Member
                    // addresses are taken as stored, without SMTP resolution.
                    if (t is DistListItem dli)
                    {
                        var doc = new OutlookContactItem
                        {
                            EMailAddress = "",
                            Name = dli.DLName,
                            DispName = dli.DLName,
                            IsGroup=true
                        };
                        for (int i = 1; i <= dli.MemberCount; i++)
                        {
                            var member = dli.GetMember(i);
                            if (member != null)
                            {
                                doc.GroupMembers.Add(new OutlookContactItem
                                {
                                    EMailAddress = member.Address,
                                    Name = member.Name,
                                    DispName = member.Name
                                });
                            }
                        }
                        result.Add(doc);
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// Collects the non-empty SMTP addresses of every account in the session. If the Accounts
        /// collection is null, the result is an empty list.
        /// </summary>
        public Task<List<string>> GetAccountMailAddress()
        {
            return Task.Run(() =>
            {
                var result = new List<string>();

                var accounts = _thisAddIn.Application.Session.Accounts;
                if (accounts == null)
                {
                    return result;
                }

                foreach (var t in accounts)
                {
                    if (t is Account account)
                    {
                        if (!string.IsNullOrEmpty(account.SmtpAddress))
                        {
                            result.Add(account.SmtpAddress);
                        }
                    }

                }

                return result;
            });
        }

        /// <summary>
        /// テストデータとして200件作る。
        /// </summary>
        public Task CreateContactItemTestDataAsync()
        {
            return Task.Run(() =>
            {
                // Each contact gets CompanyName "Test", the marker that
                // DeleteContactItemTestDataAsync looks for. Formatting i + 1 with 000 gives last
                // names from Taro001 to Taro200.
                for (int i = 0; i < 200; i++)
                {
                    var newContact = _thisAddIn.Application.CreateItem(OlItemType.olContactItem) as ContactItem;
                    newContact.FirstName = "Test";
                    newContact.LastName = string.Format("Taro{0:000}", i + 1);
                    newContact.Email1Address = string.Format("test_taro{0:000}@example.com", i + 1);
                    newContact.Email1AddressType = "SMTP";
                    newContact.CompanyName = "Test";
                    newContact.Save();
                }
            });
        }

        /// <summary>
        /// テストデータ作ったので消す
        /// </summary>
        public Task DeleteContactItemTestDataAsync()
        {
            return Task.Run(() =>
            {
                // Only the default contacts folder is searched. Every contact in it whose
                // CompanyName is "Test" is removed, whether or not CreateContactItemTestDataAsync
                // created it.
                var contactsFolder = _thisAddIn.Application.ActiveExplorer().Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts) as MAPIFolder;
                List<ContactItem> deleteTargetList = new List<ContactItem>();

                foreach (var t in contactsFolder.Items)
                {
                    if (t is ContactItem i && i.CompanyName == "Test")
                    {
                        deleteTargetList.Add(i);
                    }
                }

                // Deleting after the scan keeps the folder's Items collection from changing while
                // it is being enumerated.
                foreach (var t in deleteTargetList)
                {
                    t.Delete();
                }
            });
        }

        /// <summary>
        /// For an address of type EX, a MAPI recipient is created and its primary SMTP address is
        /// taken from the Exchange user or, failing that, from the Exchange distribution list. Any
        /// other type, or an EX entry that is neither of these, is returned unchanged.
        /// </summary>
        private string ResolveToSMTPMailAddress(string email1AddressType, string rawEmailAddress)
        {
            if (email1AddressType == "EX")
            {
                var recipient = _thisAddIn.Application.GetNamespace("MAPI").CreateRecipient(rawEmailAddress);
                var exuser = recipient.AddressEntry.GetExchangeUser();

                if (exuser != null)
                {
                    return exuser?.PrimarySmtpAddress;
                }

                var exdl = recipient.AddressEntry.GetExchangeDistributionList();
                if (exdl != null) {
                    return exdl?.PrimarySmtpAddress;
                }
            }
            return rawEmailAddress;
        }

        /// <summary>
        /// Turns one address entry into (name, address) pairs. An EX or SMTP entry gives one pair.
        /// A MAPIPDL entry recurses into each of its members, so nested lists come out flat. Any
        /// other type gives nothing.
        /// </summary>
        private List<(string name, string mailAddress)> ExtractAndFlatten(Microsoft.Office.Interop.Outlook.AddressEntry ae)
        {
            if (ae.Type == "EX" || ae.Type == "SMTP")
            {
                return new List<(string name, string mailAddress)>
                {
                    (ae.Name, this.ResolveToSMTPMailAddress(ae.Type, ae.Address))
                };
            }

            if (ae.Type == "MAPIPDL")
            {
                var result = new List<(string name, string mailAddress)>();
                foreach (var t in ae.Members)
                {
                    if(t!=null && t is Microsoft.Office.Interop.Outlook.AddressEntry dx)
                    {
                        result.AddRange(this.ExtractAndFlatten(dx));
                    }
                }
                return result;
            }

            return new List<(string name, string mailAddress)>();
        }

        /// <summary>
        /// Flattens a recipients collection. A recipient that Outlook has not resolved keeps its
        /// typed name in both the name and the address field, while a resolved one is expanded
        /// through its address entry.
        /// </summary>
        private List<(string name, string mailAddress)> ToRawNameAndEmailAddress(Microsoft.Office.Interop.Outlook.Recipients recipients)
        {
            var result = new List<(string name, string mailAddress)>();
            if (recipients == null) { return result; }

            foreach (Recipient recipient in recipients)
            {
                if (!recipient.Resolved)
                {
                    result.Add((recipient.Name, recipient.Name));
                }
                else
                {
                    result.AddRange(this.ExtractAndFlatten(recipient.AddressEntry));
                }
            }
            return result;
        }
    }
}
