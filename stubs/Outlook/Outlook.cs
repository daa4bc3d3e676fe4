// Stand-in for Microsoft.Office.Interop.Outlook (the Outlook object model), which no registry here serves:
// an in-memory Outlook with the members the add-in calls. A host (stubs/OutlookHost, the tests) fills the
// session, its address lists, contacts, distribution lists and Exchange directory, and opens an inspector
// or an explorer; CreateItem, Save and Delete change the folders as Outlook would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// The session creates default folders on first request. CreateItem binds each new contact to
    /// the default Contacts folder, where Save adds it once and Delete removes it.
    /// </summary>
    public enum OlAddressListType { olExchangeGlobalAddressList, olExchangeContainer, olOutlookAddressList, olOutlookLdapAddressList, olCustomAddressList }
    public enum OlItemType { olMailItem, olContactItem, olDistributionListItem }
    public enum OlDefaultFolders { olFolderInbox, olFolderContacts }

    public class Application
    {
        public NameSpace Session { get; } = new NameSpace();
        /// <summary>The open item window, if any.</summary>
        public Inspector Inspector { get; set; }
        /// <summary>The main window.</summary>
        public Explorer Explorer { get; set; }
        /// <summary>Inspector or Explorer: the window that has the focus.</summary>
        public object Window { get; set; }

        public Inspector ActiveInspector() => Inspector;
        public Explorer ActiveExplorer() => Explorer;
        public object ActiveWindow() => Window;
        public NameSpace GetNamespace(string type) => Session;

        public object CreateItem(OlItemType itemType)
        {
            switch (itemType)
            {
                case OlItemType.olContactItem: return new ContactItem(Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts));
                case OlItemType.olDistributionListItem: return new DistListItem();
                default: return new MailItem();
            }
        }
    }

    public class NameSpace
    {
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> _defaultFolders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        public List<AddressList> AddressLists { get; } = new List<AddressList>();
        public List<Account> Accounts { get; } = new List<Account>();
        /// <summary>The Exchange directory that CreateRecipient resolves against.</summary>
        public List<AddressEntry> Directory { get; } = new List<AddressEntry>();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
        {
            if (!_defaultFolders.TryGetValue(folder, out var result))
            {
                _defaultFolders[folder] = result = new MAPIFolder();
            }
            return result;
        }

        /// <summary>
        /// The recipient is resolved at creation, by an exact Address or Name match in Directory.
        /// Outlook returns an unresolved Recipient until Recipient.Resolve is called, and this stub
        /// has no Resolve.
        /// </summary>
        public Recipient CreateRecipient(string recipientName)
        {
            var entry = Directory.FirstOrDefault(e => e.Address == recipientName || e.Name == recipientName);
            return new Recipient { Name = recipientName, Address = entry?.Address, AddressEntry = entry, Resolved = entry != null };
        }
    }

    public class MAPIFolder
    {
        public List<object> Items { get; } = new List<object>();
    }

    public class AddressList
    {
        private readonly MAPIFolder _contactsFolder;

        public AddressList(string id, string name, OlAddressListType type, MAPIFolder contactsFolder)
        {
            (ID, Name, AddressListType, _contactsFolder) = (id, name, type, contactsFolder);
        }

        public string ID { get; }
        public string Name { get; }
        public OlAddressListType AddressListType { get; }
        public MAPIFolder GetContactsFolder() => _contactsFolder;
    }

    public class Account
    {
        public string SmtpAddress { get; set; }
    }

    public class ContactItem
    {
        private readonly MAPIFolder _folder;

        public ContactItem(MAPIFolder folder) { _folder = folder; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// FullName is built from the first and last name and cannot be set, unlike Outlook's
        /// read/write FullName.
        /// </summary>
        public string FullName => string.Join(" ", new[] { FirstName, LastName }.Where(n => !string.IsNullOrEmpty(n)));
        public string CompanyName { get; set; }
        public string Email1Address { get; set; }
        public string Email1AddressType { get; set; }
        public string Email1DisplayName => $"{FullName} ({Email1Address})";

        public void Save()
        {
            if (!_folder.Items.Contains(this)) { _folder.Items.Add(this); }
        }

        public void Delete() => _folder.Items.Remove(this);
    }

    public class DistListItem
    {
        public string DLName { get; set; }
        public List<Recipient> Members { get; } = new List<Recipient>();
        public int MemberCount => Members.Count;
        /// <summary>Index starts at 1, as in Outlook.</summary>
        public Recipient GetMember(int index) => Members[index - 1];
    }

    public class Inspector
    {
        public object CurrentItem { get; set; }
    }

    public class Explorer
    {
        public Explorer(NameSpace session) { Session = session; }
        public NameSpace Session { get; }
        /// <summary>
        /// Selection, Recipients and AddressLists are zero-based lists here, whereas Outlook's
        /// collections index from 1.
        /// </summary>
        public List<object> Selection { get; } = new List<object>();
    }

    public class MailItem
    {
        public Recipients Recipients { get; } = new Recipients();
        public AddressEntry Sender { get; set; }
        public string SenderName => Sender?.Name;
        public string SenderEmailAddress => Sender?.Address;
        public string SenderEmailType => Sender?.Type;
    }

    public class Recipients : List<Recipient>
    {
    }

    public class Recipient
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public bool Resolved { get; set; }
        public AddressEntry AddressEntry { get; set; }
    }

    /// <summary>Type is "SMTP", "EX" (Exchange, Address is its Exchange address) or "MAPIPDL" (a personal distribution list).</summary>
    public class AddressEntry
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public List<AddressEntry> Members { get; } = new List<AddressEntry>();
        public ExchangeUser ExchangeUser { get; set; }
        public ExchangeDistributionList ExchangeDistributionList { get; set; }

        public ExchangeUser GetExchangeUser() => ExchangeUser;
        public ExchangeDistributionList GetExchangeDistributionList() => ExchangeDistributionList;
    }

    public class ExchangeUser
    {
        public string PrimarySmtpAddress { get; set; }
    }

    public class ExchangeDistributionList
    {
        public string PrimarySmtpAddress { get; set; }
    }
}
