/*
 * Runs IOutlookService as the add-in's DI setup builds it, over a new in-memory Outlook for each
 * test instance. The constructor gives the session a contacts folder, two Exchange directory
 * entries (a user and a distribution list) and an explorer. Each test then sets the active window,
 * open mail, selection or contacts, and checks the names and SMTP addresses the service reads
 * back. The last part of the address-book test runs the contacts cache on top of the same service.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using ZallaTo.OfsOutlookAddin.Application.Services;

namespace ZallaTo.OfsOutlookAddin.Tests
{
    public class OutlookServiceTests
    {
        private readonly Microsoft.Office.Interop.Outlook.Application _outlook = new Microsoft.Office.Interop.Outlook.Application();
        private readonly MAPIFolder _contacts;
        /// <summary>
        /// An EX entry carries an X.500 address; the expected results show its ExchangeUser's
        /// primary SMTP address instead.
        /// </summary>
        private readonly AddressEntry _exchangeUser = new AddressEntry { Type = "EX", Name = "Jiro", Address = "/o=ex/cn=jiro", ExchangeUser = new ExchangeUser { PrimarySmtpAddress = "jiro@example.com" } };
        private readonly IOutlookService _service;

        public OutlookServiceTests()
        {
            _contacts = _outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
            _outlook.Session.Directory.Add(_exchangeUser);
            _outlook.Session.Directory.Add(new AddressEntry { Type = "EX", Name = "Sales", Address = "/o=ex/cn=sales", ExchangeDistributionList = new ExchangeDistributionList { PrimarySmtpAddress = "sales@example.com" } });
            _outlook.Explorer = new Explorer(_outlook.Session);
            _service = AddInHost.Services(_outlook).GetService<IOutlookService>();
        }

        private static Recipient Resolved(AddressEntry entry) => new Recipient { Name = entry.Name, Resolved = true, AddressEntry = entry };

        private static AddressEntry Smtp(string name, string address) => new AddressEntry { Type = "SMTP", Name = name, Address = address };

        [Fact]
        public async Task CurrentContext_GivesTheRecipientsOfTheOpenMailOnly()
        {
            var list = new AddressEntry { Type = "MAPIPDL", Name = "Team" };
            list.Members.Add(Smtp("Taro", "taro@example.com"));
            list.Members.Add(new AddressEntry { Type = "EX", Name = "Sales", Address = "/o=ex/cn=sales" });
            var mail = new MailItem();
            mail.Recipients.Add(Resolved(Smtp("Bob", "bob@example.org")));
            mail.Recipients.Add(Resolved(_exchangeUser));
            mail.Recipients.Add(new Recipient { Name = "unknown person", Resolved = false });
            mail.Recipients.Add(Resolved(list));
            _outlook.Inspector = new Inspector { CurrentItem = mail };

            // With the explorer as the active window, the open mail's recipients are not read.
            _outlook.Window = _outlook.Explorer;
            Assert.Empty(await _service.GetAddressListFromCurrentOutlookContextAsync());

            _outlook.Window = _outlook.Inspector;
            // Recipients come in mail order: an unresolved one gives its name as both name and
            // address, and the Team list is replaced by its two members.
            Assert.Equal(new[] { ("Bob", "bob@example.org"), ("Jiro", "jiro@example.com"), ("unknown person", "unknown person"), ("Taro", "taro@example.com"), ("Sales", "sales@example.com") },
                await _service.GetAddressListFromCurrentOutlookContextAsync());
        }

        [Fact]
        public async Task AddressBook_ListsOutlookAddressListsAndTheirContactsWithGroupMembers()
        {
            // The global list is added but is not an Outlook address list, so only Contacts is
            // returned.
            _outlook.Session.AddressLists.Add(new AddressList("gal", "Global Address List", OlAddressListType.olExchangeGlobalAddressList, null));
            _outlook.Session.AddressLists.Add(new AddressList("contacts", "Contacts", OlAddressListType.olOutlookAddressList, _contacts));
            var contact = (ContactItem)_outlook.CreateItem(OlItemType.olContactItem);
            (contact.FirstName, contact.LastName, contact.Email1Address, contact.Email1AddressType) = ("Jiro", "Sato", "/o=ex/cn=jiro", "EX");
            contact.Save();
            var team = new DistListItem { DLName = "Team" };
            team.Members.Add(new Recipient { Name = "Taro", Address = "taro@example.com" });
            _contacts.Items.Add(team);

            var folder = Assert.Single(await _service.GetAddressBookListAsync());
            Assert.Equal(("contacts", "Contacts"), (folder.ID, folder.Name));

            var items = await _service.GetContactItemListAsync("contacts");
            // The EX contact's address resolves through the directory; the group has an empty
            // address and is flagged as a group.
            Assert.Equal(new[] { ("Jiro Sato", "jiro@example.com", false), ("Team", "", true) }, items.Select(i => (i.Name, i.EMailAddress, i.IsGroup)));
            Assert.Equal(("Taro", "taro@example.com"), (items[1].GroupMembers.Single().Name, items[1].GroupMembers.Single().EMailAddress));
            // The global list yields no contact items.
            Assert.Empty(await _service.GetContactItemListAsync("gal"));

            // The address book's cache asks Outlook once per folder.
            var cache = new OutlookContactsCache(_service);
            Assert.Equal(2, (await cache.GetContactItemListAsync("contacts")).Count);
            _contacts.Items.Add(team);
            // The second call returns the cached two items although the folder now holds three.
            Assert.Equal(2, (await cache.GetContactItemListAsync("contacts")).Count);
            // A new cache asks Outlook again and sees all three.
            Assert.Equal(3, (await new OutlookContactsCache(_service).GetContactItemListAsync("contacts")).Count);
        }

        [Fact]
        public async Task TestData_Creates200ContactsAndDeletesOnlyThose()
        {
            // A contact with another company name, which must survive deleting the test data.
            var own = (ContactItem)_outlook.CreateItem(OlItemType.olContactItem);
            own.CompanyName = "Example";
            own.Save();

            await _service.CreateContactItemTestDataAsync();
            Assert.Equal(200, _contacts.Items.OfType<ContactItem>().Count(c => c.CompanyName == "Test"));
            // The 200 created contacts are numbered, and the last one is number 200.
            Assert.Equal("test_taro200@example.com", _contacts.Items.OfType<ContactItem>().Last().Email1Address);

            await _service.DeleteContactItemTestDataAsync();
            Assert.Same(own, Assert.Single(_contacts.Items));
        }

        [Fact]
        public async Task SelectedMails_GiveTheirSendersOrOwnMailsRecipients()
        {
            _outlook.Session.Accounts.Add(new Account { SmtpAddress = "me@example.com" });
            var received = new MailItem { Sender = _exchangeUser };
            var sent = new MailItem { Sender = Smtp("Me", "me@example.com") };
            sent.Recipients.Add(Resolved(Smtp("Bob", "bob@example.org")));
            _outlook.Explorer.Selection.Add(received);
            _outlook.Explorer.Selection.Add(sent);
            _outlook.Window = _outlook.Explorer;

            var (senders, succeeded) = await ((OutlookService)_service).GetSendersFromSelectedMailItemAsync();

            Assert.True(succeeded);
            // The received mail gives its sender through the Exchange user; the own mail gives its
            // recipient Bob instead of its sender.
            Assert.Equal(new[] { ("Jiro", "jiro@example.com"), ("Bob", "bob@example.org") }, senders);
        }
    }
}
