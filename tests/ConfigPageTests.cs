/*
 * Drives the register configuration page of the running program, shared with other test classes
 * through the App collection fixture, against a central unit served by a Server. Each test builds
 * a configuration with TypeConfiguration, which adds devices through the grid's Add button and
 * registers straight into the configuration, then saves and loads it, resets energy counters or
 * runs the CSV or Excel logger through its dialog. Because the program lives on across tests,
 * Dispose goes back to the first tab, disconnects if connected, starts a new configuration and
 * stops the server. Dialogs are opened and closed through App, so the handler that opened one has
 * finished before the next step.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BasicControls;
using BasicData;
using CentralUnitStandIn;
using ErrorCollector;
using Transducer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The register configuration page, its grids and its dialogs, against the stand-in.
    /// </summary>
    [Collection("App")]
    public class ConfigPageTests : IDisposable
    {
        App m_App;
        /// <summary>
        /// A new server for each test; ConnectTCP uses its TcpPort.
        /// </summary>
        Server m_Server = new Server(0, 0, 0);
        SSTConfigurationPage m_Page;

        /// <summary>
        /// Read from the page's field on each use, not cached.
        /// </summary>
        SSTConfigurationBase Configuration
        {
            get { return App.Field<SSTConfigurationBase>(m_Page, "m_ConfigurationBase"); }
        }

        public ConfigPageTests(App App)
        {
            m_App = App;
            // Single requires exactly one configuration page among the tabs.
            m_Page = App.Find<TabControl>(m_App.MainForm).TabPages.OfType<SSTConfigurationPage>().Single();
            m_App.UI(() => App.Find<TabControl>(m_App.MainForm).SelectedTab = m_Page);
        }

        public void Dispose()
        {
            m_App.UI(() => App.Find<TabControl>(m_App.MainForm).SelectedIndex = 0);
            // The connect button is clicked again to end a standing connection, so the next test
            // starts unconnected.
            if (m_App.Proxy.ConnectionAvailable != SSTSensorProxy.T_ConnectionType.NoConnection)
            {
                m_App.Click("m_ConnectButton");
            }
            // Clears the configuration, so the next test's TypeConfiguration starts from an empty
            // one.
            m_App.UI(() => Configuration.New());
            m_Server.Dispose();
        }

        /// <summary>
        /// Connects on the first tab, where the command panel is, and comes back to the page.
        /// </summary>
        void Connect()
        {
            m_App.UI(() => App.Find<TabControl>(m_App.MainForm).SelectedIndex = 0);
            m_App.ConnectTCP(m_Server.TcpPort);
            // Only an application connection is accepted; anything else fails the test here rather
            // than at a later step.
            Assert.Equal(SSTSensorProxy.T_ConnectionType.Application, m_App.Proxy.ConnectionAvailable);
            m_App.UI(() => App.Find<TabControl>(m_App.MainForm).SelectedTab = m_Page);
        }

        BCButton Button(Control Parent, string Text)
        {
            // Single throws if no button, or more than one, under Parent carries the text.
            return m_App.UI(() => App.FindAll<BCButton>(Parent).Single(b => b.Text == Text));
        }

        BCGridView Grid(string Name)
        {
            return App.Field<BCGridView>(m_Page, Name);
        }

        /// <summary>
        /// Two devices typed into the device grid, and registers for their energies and for the
        /// voltage L1.
        /// </summary>
        void TypeConfiguration()
        {
            BCGridView Devices = Grid("m_DeviceGrid");
            m_App.UI(() =>
            {
                // A row added with the Add button above the grid, its cells typed in.
                BCButton Add = App.FindAll<BCButton>(Devices.Parent).Single(b => b.Text == "Add" && b.Parent.Top < Devices.Top && b.Parent.Bottom >= Devices.Top - 1);
                // Each click appends a row at the end, which is then typed into; the IDs 1 and 2
                // are the devices the registers below refer to.
                foreach (var Row in new[] { new object[] { 1, "Pump" }, new object[] { 2, "Fan" } })
                {
                    Add.PerformClick();
                    DataGridViewRow Added = Devices.Rows[Devices.Rows.Count - 1];
                    Added.Cells["ID"].Value = Row[0];
                    Added.Cells["Name"].Value = Row[1];
                }
                // Registers go straight into the configuration collection, and the register grid
                // shows them, as the row count of 3 checks.
                Configuration.Registers.Add(new SSTConfigurationRegister { Address = 9, Device = 1, Quantity = 9 });
                Configuration.Registers.Add(new SSTConfigurationRegister { Address = 16 + 9, Device = 2, Quantity = 9 });
                Configuration.Registers.Add(new SSTConfigurationRegister { Address = 5, Device = 1, Quantity = 5 });
            });
        }

        [Fact]
        public void AConfigurationMadeInTheGridsIsSavedClearedAndLoadedBack()
        {
            TypeConfiguration();
            Assert.Equal(new[] { "1 Pump", "2 Fan" }, Configuration.Devices.Select(d => d.ID + " " + d.Name).ToArray());
            BCGridView Registers = Grid("m_RegisterGrid");
            Assert.Equal("Address", m_App.UI(() => Registers.Columns["Address"].HeaderText));
            Assert.Equal(3, m_App.UI(() => Registers.Rows.Count));

            // Save and Load write and read the file through BDXMLManager, as here.
            string File = Path.Combine(TestPaths.NewFolder(), "test.ipsconf");
            // Saved directly, then the page is cleared with New, so the loaded copy can only come
            // from the file.
            Assert.True(new BDXMLManager().Save(new ECBaseCollector(), File, Configuration));
            BCButton New = Button(m_Page, "New");
            m_App.UI(() => New.PerformClick());
            Assert.Equal(0, m_App.UI(() => Grid("m_DeviceGrid").Rows.Count));
            bool Result = false;
            var Loaded = (SSTConfigurationBase)new BDXMLManager().Load(new ECBaseCollector(), File, ref Result);
            Assert.True(Result);
            Assert.Equal(new[] { "1 Pump", "2 Fan" }, Loaded.Devices.Select(d => d.ID + " " + d.Name).ToArray());
            // Registers keep the order they were added in, not sorted by address: 9, 25, 5.
            Assert.Equal(new[] { "9 1 9", "25 2 9", "5 1 5" }, Loaded.Registers.Select(r => r.Address + " " + r.Device + " " + r.Quantity).ToArray());
        }

        void ResetCounter(int Choice)
        {
            BCButton Open = Button(m_Page, "Reset counter");
            m_App.WithDialog(() => Open.PerformClick(), Dialog =>
            {
                // Choice is an index into the selection editor's items; the test below reads 0 as
                // all devices and 2 as device 2.
                App.Find<BCSelectionEditor>(Dialog).ValueControl.SelectedIndex = Choice;
                App.FindAll<BCButton>(Dialog).Single(b => b.Text == "Execute").PerformClick();
                // WithDialog needs a result; this value is unused.
                return 0;
            });
        }

        [Fact]
        public void ResettingTheCounterZeroesTheEnergyOfOneOrAllDevices()
        {
            TypeConfiguration();
            Connect();
            // The unit's energies are set under its own lock to 1000, 2000 and 3000 Wh.
            lock (m_Server.Unit.Lock) for (int d = 0; d < 3; d++) m_Server.Unit.EnergyWh[d] = 1000 * (d + 1);

            // Choice 2 zeroes only the second entry: 1000, 0, 3000.
            ResetCounter(2);
            Assert.Equal(new[] { 1000.0, 0.0, 3000.0 }, m_Server.Unit.EnergyWh.Take(3).Select(e => Math.Round(e)).ToArray());
            // Choice 0 zeroes all three, the third too, though only two devices are configured.
            ResetCounter(0);
            Assert.Equal(new[] { 0.0, 0.0, 0.0 }, m_Server.Unit.EnergyWh.Take(3).Select(e => Math.Round(e)).ToArray());
        }

        /// <summary>
        /// Opens Write data for the file type and gives its dialog and logger.
        /// </summary>
        Form OpenLogger(int FileType, out Control Logger)
        {
            m_App.UI(() => App.Find<BCEnumEditor>(m_Page).ValueControl.SelectedIndex = FileType);
            BCButton Open = Button(m_Page, "Write data");
            // The type name keeps the Excel window, which opens as well, from being taken for the
            // dialog.
            Form Dialog = m_App.OpenDialog(() => Open.PerformClick(), "BCDialog");
            // The logger is the control holding the interval editor.
            Logger = m_App.UI(() => App.Find<BCIntegerEditor>(Dialog).Parent);
            return Dialog;
        }

        /// <summary>
        /// Starts the logger at one second, lets it run for two and a half, and stops it.
        /// </summary>
        void RunLogger(Control Logger)
        {
            m_App.UI(() =>
            {
                // An interval of 1 with the sleep of 2.5 s below gives two to four data rows, the
                // range the CSV test allows.
                App.Find<BCIntegerEditor>(Logger).Value = 1;
                App.FindAll<BCButton>(Logger).Single(b => b.Text == "Start").PerformClick();
            });
            Thread.Sleep(2500);
            m_App.UI(() => App.FindAll<BCButton>(Logger).Single(b => b.Text == "Stop").PerformClick());
        }

        [Fact]
        public void WritesTheMeasuredValuesToCSV()
        {
            TypeConfiguration();
            // A register outside the polled addresses keeps an empty column under its header.
            m_App.UI(() => Configuration.Registers.Add(new SSTConfigurationRegister { Address = 3000, Device = 1, Quantity = 9 }));
            Connect();
            SSTPreferences Preferences = SSTSystem.TheSystem.Preferences;
            m_App.UI(() => { Preferences.Delimiter = ";"; Preferences.DecimalPoint = ","; });
            Control Logger;
            Form Dialog = OpenLogger(0, out Logger);
            // Opening the dialog already writes default.csv in the program folder, four lines
            // before any data.
            string CSV = Path.Combine(m_App.Folder, "default.csv");
            Assert.Equal(4, File.ReadAllLines(CSV).Length);
            RunLogger(Logger);
            string[] Lines = File.ReadAllLines(CSV);
            // Read right after Stop and again 1.5 s later: an equal line count shows nothing is
            // written once stopped.
            Thread.Sleep(1500);
            Assert.Equal(Lines.Length, File.ReadAllLines(CSV).Length);
            m_App.CloseDialog(Dialog);
            // The logger starts an editor on the file, the Notepad program built into bin/; it is
            // killed, errors ignored if it has already gone.
            try { ((SSTWriteDataSimple)Logger).DefaultProcess.Kill(); } catch (Exception) { }

            // One header per register, named by its device: Pump for addresses 9, 5 and 3000, Fan
            // for 25, with a trailing delimiter, so splitting gives 7 fields.
            Assert.Equal("Date;Time;Pump;Fan;Pump;Pump;", Lines[0]);
            Assert.Equal(7, Lines[1].Split(';').Length);
            Assert.InRange(Lines.Length - 4, 2, 4);
            // Lines[4] is the first data row; field 4 is the third register's column, a voltage
            // near 231 written with the comma set as decimal point.
            string[] Row = Lines[4].Split(';');
            Assert.Equal(7, Row.Length);
            Assert.InRange(double.Parse(Row[4], new NumberFormatInfo { NumberDecimalSeparator = "," }), 230.0, 232.0);
            Assert.Contains(",", Row[4]);
        }

        [Fact]
        public void WritesTheMeasuredValuesToTheExcelStandIn()
        {
            TypeConfiguration();
            Connect();
            Control Logger;
            Form Dialog = OpenLogger(1, out Logger);
            // The Excel window is a form of its own; its list is counted at the end.
            Form Excel = m_App.UI(() => Application.OpenForms.Cast<Form>().Single(f => f.Text == "Excel (stand-in)"));
            RunLogger(Logger);
            BDWorksheet Sheet = App.Field<BDWorksheet>(Logger, "m_Worksheet");
            // Row 1 of columns 1 to 5 holds the header, each register named by device and
            // quantity.
            object[] Header = Enumerable.Range(1, 5).Select(c => Sheet.GetCellValue(c, 1)).ToArray();
            // Column 5, rows 5 and 6, hold the first two readings of Pump L1.
            object[] Voltages = { Sheet.GetCellValue(5, 5), Sheet.GetCellValue(5, 6) };
            m_App.CloseDialog(Dialog);

            Assert.Equal(new object[] { "Date", "Time", "Pump Active energy", "Fan Active energy", "Pump L1" }, Header);
            Assert.InRange(Convert.ToDouble(Voltages[0]), 230.0, 232.0);
            Assert.NotNull(Voltages[1]);
            // At least six list items, one for each sheet row up to the second reading.
            Assert.True(m_App.UI(() => App.Find<ListView>(Excel).Items.Count) >= 6);
            m_App.CloseDialog(Excel);
        }

        [Fact]
        public void WithoutAConnectionStartShowsTheMessageAndLogsNothing()
        {
            TypeConfiguration();
            Control Logger;
            Form Dialog = OpenLogger(0, out Logger);
            BCButton Start = m_App.UI(() => App.FindAll<BCButton>(Logger).Single(b => b.Text == "Start"));
            // Start without a connection opens a message box; WithDialog reads its text through
            // App.MessageText and closes it.
            Assert.Equal("There is no connection to the central unit.", m_App.WithDialog(() => Start.PerformClick(), App.MessageText));
            Thread.Sleep(1500);
            m_App.CloseDialog(Dialog);
            try { ((SSTWriteDataSimple)Logger).DefaultProcess.Kill(); } catch (Exception) { }
            // Still only the four lines written when the dialog opened.
            Assert.Equal(4, File.ReadAllLines(Path.Combine(m_App.Folder, "default.csv")).Length);
        }
    }
}
