/*
 * Checks the Transducer plugin inside the shared App fixture: the window layout, the Help menu and
 * its dialogs, the language switch, and how the command panel and the service-tool dialog fill
 * SSTSystem's preferences. Controls are found with App.Find, private fields are read by name with
 * App.Field, and reads and clicks go through m_App.UI or m_App.WithDialog. The Collection
 * attribute hands every test the same App, so anything one test changes stays for the others.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BasicControls;
using Transducer;
using Xunit;

namespace Tests
{
    [Collection("App")]
    public class PluginTests
    {
        App m_App;

        public PluginTests(App App)
        {
            m_App = App;
        }

        MenuItem HelpEntry(string Text)
        {
            // Help is the first top-level menu; Single throws unless exactly one entry has this
            // text.
            return m_App.UI(() => m_App.MainForm.Menu.MenuItems[0].MenuItems.Cast<MenuItem>().Single(m => m.Text == Text));
        }

        [Fact]
        public void TheWindowShowsTheFirstTabWithTheCommandPanelAndTenPlaces()
        {
            Assert.Equal("Transducer Control", m_App.UI(() => m_App.MainForm.Text));
            TabControl Tabs = App.Find<TabControl>(m_App.MainForm);
            Assert.Equal(2, m_App.UI(() => Tabs.TabCount));
            Assert.IsType<SSTSystemPage>(m_App.UI(() => Tabs.SelectedTab));
            Assert.NotNull(App.Find<SSTSensorCommandControl>(m_App.MainForm));
            SSTSensorListControl List = App.Find<SSTSensorListControl>(m_App.MainForm);
            Assert.Equal(10, App.Field<Array>(List, "m_SensorPlaces").Length);
            // The sensor list behind the private m_SensorProxy must be empty at this point.
            Assert.Empty(m_App.UI(() => App.Field<SSTSensorProxy>(SSTSystem.TheSystem, "m_SensorProxy").SensorList.GetSensorList()));
            string[] Help = m_App.UI(() => m_App.MainForm.Menu.MenuItems[0].MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray());
            Assert.Equal(new[] { "Manual", "About", "Info" }, Help);
            Assert.Contains("Channels: 6", File.ReadAllText(Path.Combine(m_App.Folder, "Logs", "Log_0.txt")));
        }

        [Fact]
        public void InfoListsTheProgramAndEveryLibraryWithItsVersion()
        {
            MenuItem Info = HelpEntry("Info");
            // The rows lie three levels down: the dialog's controls, their children, then each
            // BCStringEditor. Each row joins that editor's single BCLabel text and its value with
            // a space.
            string[] Rows = m_App.WithDialog(() => Info.PerformClick(), Dialog =>
                Dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).SelectMany(c => c.Controls.OfType<BCStringEditor>())
                    .Select(e => e.Controls.OfType<BCLabel>().Single().Text + " " + e.Value).ToArray());
            Assert.StartsWith("ControlFramework 1.0.0.0", Rows[0]);
            // The trailing space means the whole file name must match, not just a prefix of a
            // longer name.
            foreach (string Library in Directory.GetFiles(m_App.Folder, "*.dll"))
            {
                Assert.Contains(Rows, r => r.StartsWith(Path.GetFileName(Library) + " "));
            }
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            MenuItem About = HelpEntry("About");
            // App.MessageText is passed in as the function that reads the shown box.
            Assert.Contains("V1.07.000", m_App.WithDialog(() => About.PerformClick(), App.MessageText));
        }

        [Fact]
        public void AManualThatIsMissingIsReported()
        {
            MenuItem Manual = HelpEntry("Manual");
            Assert.Contains("The manual is missing", m_App.WithDialog(() => Manual.PerformClick(), App.MessageText));
        }

        [Fact]
        public void TheLanguageSwitchesTextsAndTitle()
        {
            SSTSensorCommandControl Commands = App.Find<SSTSensorCommandControl>(m_App.MainForm);
            BCSelectionEditor Language = App.Field<BCSelectionEditor>(Commands, "m_LanguageSelector");
            BCButton Connect = App.Field<BCButton>(Commands, "m_ConnectButton");
            // Because the app is shared, English is restored in finally even when an assertion
            // fails. The last check proves that switching back restores the texts too.
            try
            {
                // Choosing Deutsch must retitle the window, relabel the Connect button and store
                // language 1.
                m_App.UI(() => Language.ValueControl.SelectedItem = "Deutsch");
                Assert.Equal("Transducer Steuerung", m_App.UI(() => m_App.MainForm.Text));
                Assert.Equal("Verbinden", m_App.UI(() => Connect.Text));
                Assert.Equal(1, m_App.UI(() => SSTSystem.TheSystem.Preferences.Language));
            }
            finally
            {
                m_App.UI(() => Language.ValueControl.SelectedItem = "English");
            }
            Assert.Equal("Connect", m_App.UI(() => Connect.Text));
        }

        [Fact]
        public void TheCommandPanelAndTheServiceToolDialogSetThePreferences()
        {
            SSTSensorCommandControl Commands = App.Find<SSTSensorCommandControl>(m_App.MainForm);
            m_App.UI(() =>
            {
                // Type 1 is active while the ID and address are set, then type 0 is chosen again.
                // The preferences must keep both across the switch, and index 7 is expected to
                // give ModbusID 7.
                App.Field<BCEnumEditor>(Commands, "m_ConnectionSelector").ValueControl.SelectedIndex = 1;
                App.Field<BCSelectionEditor>(Commands, "m_ModbusIDSelector").ValueControl.SelectedIndex = 7;
                App.Field<BCStringEditor>(Commands, "m_IPAdressEditor").Value = "127.0.0.1:1502";
            });
            m_App.UI(() => App.Field<BCEnumEditor>(Commands, "m_ConnectionSelector").ValueControl.SelectedIndex = 0);
            Button Settings = App.Field<BCButton>(Commands, "m_ServiceToolConfigButton");
            // The values are entered in the modal dialog and closed with OK; the 0 returned only
            // satisfies WithDialog's result.
            m_App.WithDialog(() => Settings.PerformClick(), Dialog =>
            {
                SSTServiceToolConfig Config = App.Find<SSTServiceToolConfig>(Dialog);
                App.Field<BCStringEditor>(Config, "m_COMPortEditor").Value = "/tmp/ttyCU";
                App.Field<BCEnumEditor>(Config, "m_ServiceToolBaudEditor").ValueControl.SelectedIndex = 4;
                App.Field<BCEnumEditor>(Config, "m_ServiceToolParityEditor").ValueControl.SelectedIndex = 1;
                App.Field<BCEnumEditor>(Config, "m_ServiceToolStopbitsEditor").ValueControl.SelectedIndex = 2;
                App.Field<BCStringEditor>(Config, "m_HostAdressEditor").Value = "127.0.0.1:1503";
                ((BCDialog)Dialog).CloseOK();
                return 0;
            });
            SSTPreferences Preferences = m_App.UI(() => SSTSystem.TheSystem.Preferences);
            Assert.Equal(0, Preferences.ConnectionType);
            Assert.Equal(7, Preferences.ModbusID);
            Assert.Equal("127.0.0.1:1502", Preferences.IPAddress);
            Assert.Equal("/tmp/ttyCU", Preferences.COMPort);
            Assert.Equal(new[] { 4, 1, 2 }, new[] { Preferences.ServiceToolBaudIndex, Preferences.ServiceToolParityIndex, Preferences.ServiceToolStopbitsIndex });
            Assert.Equal("127.0.0.1:1503", Preferences.HostAddress);
        }

        [Fact]
        public void PreferencesTakeTheirDefaults()
        {
            // Built directly, without the running app, so only the constructor's defaults are
            // seen.
            var Defaults = new SSTPreferences();
            Assert.Equal("COM1", Defaults.COMPort);
            Assert.Equal(new[] { 1, 3, 1 }, new[] { Defaults.ServiceToolBaudIndex, Defaults.ServiceToolParityIndex, Defaults.ServiceToolStopbitsIndex });
            Assert.Equal(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator, Defaults.Delimiter);
        }
    }
}
