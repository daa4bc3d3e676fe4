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
            using (var stream = assembly.GetManifestResourceStream("ZallaTo.OfsOutlookAddin.Application.WinForms.Ribbon.xml"))
            {
                xml = XDocument.Load(stream);
            }
            var button = xml.Descendants().Single(e => e.Name.LocalName == "button");
            Assert.Equal("OpenSubWindow", (string)button.Attribute("onAction"));
            Assert.Equal(("Ribbon_Load", "Ribbon_GetImage"), ((string)xml.Root.Attribute("onLoad"), (string)button.Attribute("getImage")));

            // What Ribbon_GetImage returns.
            using (var icon = Resources.favicon.ToBitmap())
            {
                Assert.Equal(16, icon.Width);
            }
        }
    }
}
