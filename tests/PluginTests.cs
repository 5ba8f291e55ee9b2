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

        [Fact]
        public void TheWindowShowsTheFirstTabWithTheCommandPanelAndTenPlaces()
        {
            Assert.Equal("Transducer Control", m_App.UI(() => m_App.MainForm.Text));
            TabControl Tabs = App.Find<TabControl>(m_App.MainForm);
            Assert.Equal(2, m_App.UI(() => Tabs.TabCount));
            Assert.IsType<SSTSystemPage>(m_App.UI(() => Tabs.SelectedTab));
            Assert.NotNull(App.Find<SSTSensorCommandControl>(m_App.MainForm));
            SSTSensorListControl List = App.Find<SSTSensorListControl>(m_App.MainForm);
            Assert.Equal(0, m_App.UI(() => SSTSystem.TheSystem.PluginControl.Controls.Count > 0 ? List.Controls.OfType<SSTConfigurationSensor>().Count() : -1));
            string[] Help = m_App.UI(() => m_App.MainForm.Menu.MenuItems.Cast<MenuItem>().Single().MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray());
            Assert.Equal(new[] { "Manual", "About", "Info" }, Help);
        }
    }
}
