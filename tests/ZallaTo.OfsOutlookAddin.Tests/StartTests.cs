using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using ZallaTo.OfsOutlookAddin.Application.Properties;
using ZallaTo.OfsOutlookAddin.Application.WinForms;

namespace ZallaTo.OfsOutlookAddin.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_UpgradesSettingsAndShipsTheRibbon()
        {
            Assert.NotNull(AddInHost.AddIn.Application);
            Assert.Equal((true, false), AddInHost.SettingsAfterStart);

            // The Ribbon holds the WPF window, so Mono cannot create it: read what its GetCustomUI returns.
            var assembly = typeof(Ribbon).Assembly;
            XDocument xml;
            // The resource name must match the assembly's default namespace plus the file name.
            // Otherwise the stream is null and loading fails.
            using (var stream = assembly.GetManifestResourceStream("ZallaTo.OfsOutlookAddin.Application.WinForms.Ribbon.xml"))
            {
                xml = XDocument.Load(stream);
            }
            Assert.Equal("Ribbon_Load", (string)xml.Root.Attribute("onLoad"));
            var buttons = xml.Descendants().Where(e => e.Name.LocalName == "button").ToList();
            Assert.All(buttons, button =>
                Assert.Equal(("OpenSubWindow", "Ribbon_GetImage"), ((string)button.Attribute("onAction"), (string)button.Attribute("getImage"))));
            // A button on the main window's Home tab and one on the new-mail window, whose open mail fills the Send tab.
            Assert.Equal(new[] { "TabMail", "TabNewMailMessage" },
                buttons.Select(button => (string)button.Ancestors().First(e => e.Name.LocalName == "tab").Attribute("idMso")));

            // What Ribbon_GetImage returns.
            using (var icon = Resources.favicon.ToBitmap())
            {
                Assert.Equal(16, icon.Width);
            }
        }
    }
}
