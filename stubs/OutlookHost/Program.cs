// Stand-in for Outlook as the program that loads the add-in: fills the in-memory Outlook (stubs/Outlook),
// creates and starts ThisAddIn as VSTO would, prints the ribbon XML, presses the ribbon button and runs
// the dispatcher. The ribbon holds the WPF window, so under Mono it stops when the ribbon is asked for.
using System;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using ZallaTo.OfsOutlookAddin.Application;
using Exception = System.Exception;

namespace OutlookHost
{
    public static class Program
    {
        private class HostServices : IServiceProvider
        {
            private readonly Application _outlook;
            public HostServices(Application outlook) { _outlook = outlook; }
            public object GetService(Type serviceType) => serviceType == typeof(Application) ? _outlook : null;
        }

        /// <summary>
        /// Only Id is given; Office's IRibbonControl also has Context and Tag, which nothing here
        /// supplies.
        /// </summary>
        private class RibbonControl : Microsoft.Office.Core.IRibbonControl
        {
            public string Id => "OpenSubWindowButton";
        }

        [STAThread]
        public static int Main()
        {
            var outlook = CreateOutlook();
            var addIn = new ThisAddIn(new Factory(), new HostServices(outlook));
            addIn.Start();

            Console.WriteLine("The add-in has started.");
            try
            {
                var ribbon = addIn.RequestRibbonExtensibility();
                Console.WriteLine(ribbon.GetCustomUI("Microsoft.Outlook.Explorer"));
                PressButtonAndRun(ribbon);
            }
            catch (Exception e)
            {
                Console.WriteLine("The add-in's window needs WPF (Windows): " + e.GetBaseException().Message);
                return 1;
            }
            finally
            {
                addIn.Stop();
            }
            return 0;
        }

        // The WPF application exists first, so that it ends when the add-in's window is closed.
        private static void PressButtonAndRun(object ribbon)
        {
            var application = new System.Windows.Application();
            // Office calls the ribbon's callbacks by the names in its XML.
            ribbon.GetType().GetMethod("OpenSubWindow").Invoke(ribbon, new object[] { new RibbonControl() });
            application.Run();
        }

        private static Application CreateOutlook()
        {
            var outlook = new Application();
            var session = outlook.Session;
            session.Accounts.Add(new Account { SmtpAddress = "me@example.com" });

            var contacts = session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
            session.AddressLists.Add(new AddressList("contacts", "Contacts", OlAddressListType.olOutlookAddressList, contacts));
            session.AddressLists.Add(new AddressList("gal", "Global Address List", OlAddressListType.olExchangeGlobalAddressList, null));
            foreach (var (first, last) in new[] { ("Taro", "Yamada"), ("Hanako", "Suzuki") })
            {
                var contact = (ContactItem)outlook.CreateItem(OlItemType.olContactItem);
                (contact.FirstName, contact.LastName) = (first, last);
                (contact.Email1Address, contact.Email1AddressType) = ($"{first.ToLower()}@example.com", "SMTP");
                contact.Save();
            }
            var team = new DistListItem { DLName = "Team" };
            team.Members.Add(new Recipient { Name = "Taro Yamada", Address = "taro@example.com" });
            team.Members.Add(new Recipient { Name = "Hanako Suzuki", Address = "hanako@example.com" });
            contacts.Items.Add(team);

            var jiro = new AddressEntry { Type = "EX", Name = "Jiro Sato", Address = "/o=Example/cn=jiro", ExchangeUser = new ExchangeUser { PrimarySmtpAddress = "jiro@example.com" } };
            session.Directory.Add(jiro);

            var mail = new MailItem();
            mail.Recipients.Add(new Recipient { Name = "Taro Yamada", Resolved = true, AddressEntry = new AddressEntry { Type = "SMTP", Name = "Taro Yamada", Address = "taro@example.com" } });
            mail.Recipients.Add(new Recipient { Name = "Jiro Sato", Resolved = true, AddressEntry = jiro });
            outlook.Explorer = new Explorer(session);
            outlook.Window = outlook.Inspector = new Inspector { CurrentItem = mail };
            return outlook;
        }
    }
}
