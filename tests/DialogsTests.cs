/*
 * Drives the central unit and sensor dialogs, firmware updates and the central unit search through
 * the running application, against an in-process test server whose `Unit` records every request
 * code and holds the settings it was sent. Each test connects over TCP with `Connect`, opens a
 * dialog by clicking a command button or by invoking a tile's private menu handler, and acts on
 * the dialog's controls inside `m_App.UI`. It then checks either the texts the dialog shows or the
 * state of `m_Server.Unit`. `Dispose` disconnects and shuts the server down, so every test starts
 * from a fresh server.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BasicControls;
using CentralUnitStandIn;
using Transducer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The central unit and sensor dialogs, firmware updates and the search for central units,
    /// against the stand-in.
    /// </summary>
    [Collection("App")]
    public class DialogsTests : IDisposable
    {
        /// <summary>
        /// Shared application fixture of the "App" collection; xUnit injects the same instance into
        /// every class of that collection and runs those classes one after another.
        /// </summary>
        App m_App;
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own server, and its
        /// ports are read from `TcpPort`, `UdpPort` and `RtuPort`.
        /// </summary>
        Server m_Server = new Server(0, 0, 0);

        public DialogsTests(App App)
        {
            m_App = App;
        }

        public void Dispose()
        {
            // The connect button toggles, so it is clicked only while a connection exists;
            // clicking it when disconnected would start a new connection instead.
            if (m_App.Proxy.ConnectionAvailable != SSTSensorProxy.T_ConnectionType.NoConnection)
            {
                m_App.Click("m_ConnectButton");
            }
            m_Server.Dispose();
        }

        void Connect()
        {
            // Fails the test at once if the application did not reach the application connection
            // type, before any dialog is opened.
            m_App.ConnectTCP(m_Server.TcpPort);
            Assert.Equal(SSTSensorProxy.T_ConnectionType.Application, m_App.Proxy.ConnectionAvailable);
        }

        Form OpenCentralUnit()
        {
            // The button field is read on the test thread, but it is clicked from inside
            // `OpenDialog`, which hands back the form of type "BCDialog" that the click opens.
            BCButton Button = App.Field<BCButton>(m_App.Commands, "m_CentralUnitConfigButton");
            return m_App.OpenDialog(() => Button.PerformClick(), "BCDialog");
        }

        static void Press(Control Parent, string Text)
        {
            // Clicks every matching button under `Parent`; if none has that text, nothing happens,
            // and if several do, all of them are clicked in tree order.
            foreach (BCButton Button in App.FindAll<BCButton>(Parent).Where(b => b.Text == Text)) Button.PerformClick();
        }

        [Fact]
        public void TheCentralUnitDialogReadsEveryRow()
        {
            Connect();
            Form Dialog = OpenCentralUnit();
            Control Detail = App.Find<SSTConfigurationCentralUnitDetail>(Dialog);
            // The whole sequence runs in one UI call so the read completes before `App.Shown`
            // joins the displayed values with '|'.
            string Shown = m_App.UI(() =>
            {
                App.Field<Control>(Detail, "m_SerialNumberEditor").Controls.OfType<BCButton>().First().PerformClick();
                Press(Detail, "Read");
                return App.Shown(Detail);
            });
            m_App.CloseDialog(Dialog);
            // Only the leading rows and the final date are compared; whatever the dialog shows
            // between them is not checked.
            Assert.StartsWith("1|127.0.0.1|255.0.0.0|0.0.0.0|0|00-1A-2B-3C-4D-5E|False|0.0.0.0|0.0.0.0|115200|Even|One|9GZ000241|V2.00.001|V2.01.005|1|7|2|0|10000001|", Shown);
            Assert.EndsWith("|15.06.2023", Shown);
        }

        [Fact]
        public void TheCentralUnitDialogWritesItsSettingsAndResetsTheUnit()
        {
            Connect();
            Form Dialog = OpenCentralUnit();
            Control Detail = App.Find<SSTConfigurationCentralUnitDetail>(Dialog);
            // All editors are set in one UI call before Write, so a single write carries every
            // changed value to the server.
            m_App.UI(() =>
            {
                App.Field<Control>(Detail, "m_SerialNumberEditor").Controls.OfType<BCButton>().First().PerformClick();
                App.Find<BCTextBox>(App.Field<Control>(Detail, "m_ModbusIDEditor")).Text = "4";
                App.Field<BCIPAddressEditor>(Detail, "m_IPAddressEditor").Value = System.Net.IPAddress.Parse("127.0.0.2");
                App.Field<BCIPAddressEditor>(Detail, "m_SubnetMaskEditor").Value = System.Net.IPAddress.Parse("255.255.0.0");
                App.Field<BCIPAddressEditor>(Detail, "m_GatewayEditor").Value = System.Net.IPAddress.Parse("127.0.0.1");
                App.Field<BCIntegerEditor>(Detail, "m_SerialResponseDelayEditor").Value = 7;
                App.Field<BCBoolEditor>(Detail, "m_NTP_ServerFunctionEditor").Value = true;
                App.Field<BCIPAddressEditor>(Detail, "m_NTP_ServerIPAddressEditor_1").Value = System.Net.IPAddress.Parse("127.0.0.3");
                App.Field<BCIPAddressEditor>(Detail, "m_NTP_ServerIPAddressEditor_2").Value = System.Net.IPAddress.Parse("127.0.0.4");
                // The unit stores the combo box indexes as chosen: `SelectedIndex` 5, 1 and 3 are
                // expected back as `BaudIndex`, `ParityIndex` and `StopIndex`.
                App.Field<BCEnumEditor>(Detail, "m_SerialBaudEditor").ValueControl.SelectedIndex = 5;
                App.Field<BCEnumEditor>(Detail, "m_SerialParityEditor").ValueControl.SelectedIndex = 1;
                App.Field<BCEnumEditor>(Detail, "m_SerialStopbitsEditor").ValueControl.SelectedIndex = 3;
                Press(Detail, "Write");
            });
            CentralUnit Unit = m_Server.Unit;
            Assert.Equal(new object[] { 4, 0x7F000002u, 0xFFFF0000u, 0x7F000001u, 7, 1u, 0x7F000003u, 0x7F000004u, 5, 1, 3 },
                new object[] { Unit.ModbusID, Unit.IP, Unit.Mask, Unit.Gateway, Unit.SerialResponseDelay, Unit.NTPMode, Unit.NTPServer1, Unit.NTPServer2, Unit.BaudIndex, Unit.ParityIndex, Unit.StopIndex });

            // The reset takes a double click, as its text says.
            BCButton Reset = App.Field<BCButton>(Detail, "m_ResetCentralUnitButton");
            // After the first click, request 0x4751 must still be absent from the unit's log; only
            // the second click sends it.
            m_App.UI(() => Reset.PerformClick());
            Assert.DoesNotContain(0x4751, Unit.Requests);
            m_App.UI(() => Reset.PerformClick());
            Assert.Contains(0x4751, Unit.Requests);
            m_App.CloseDialog(Dialog);
        }

        [Fact]
        public void AnImplausibleIPConfigurationIsRefused()
        {
            Connect();
            Form Dialog = OpenCentralUnit();
            Control Detail = App.Find<SSTConfigurationCentralUnitDetail>(Dialog);
            m_App.UI(() => App.Field<BCIPAddressEditor>(Detail, "m_IPAddressEditor").Value = System.Net.IPAddress.Parse("0.0.0.0"));
            // `AnswerBoxes` collects the texts of the message boxes shown while the click runs, so
            // the refusal is caught as text.
            string[] Boxes = m_App.AnswerBoxes(() => App.Field<BCButton>(Detail, "m_WriteIPAdressButton").PerformClick());
            m_App.CloseDialog(Dialog);
            Assert.Equal(new[] { "The IP configuration is not plausible." }, Boxes);
            Assert.Equal(0x7F000001u, m_Server.Unit.IP);
            Assert.DoesNotContain(0x4725, m_Server.Unit.Requests);
        }

        SSTConfigurationSensor Tile(int SensorID)
        {
            Control List = App.Find<SSTSensorListControl>(m_App.MainForm);
            // Finds the tile by sensor ID on the UI thread; `Single` throws if no tile or more
            // than one tile has that ID.
            return m_App.UI(() => App.Field<System.Collections.Generic.List<SSTConfigurationSensor>>(List, "m_AssignedSensors").Single(s => s.SensorID == SensorID));
        }

        /// <summary>
        /// Opens an entry of a tile's menu.
        /// </summary>
        Form OpenTileMenu(SSTConfigurationSensor Tile, string Handler)
        {
            // The private handler is looked up by name and called with the tile as sender, the
            // same way its menu entry would call it.
            MethodInfo Click = typeof(SSTConfigurationSensor).GetMethod(Handler, BindingFlags.Instance | BindingFlags.NonPublic);
            return m_App.OpenDialog(() => Click.Invoke(Tile, new object[] { Tile, EventArgs.Empty }), "BCDialog");
        }

        [Fact]
        public void TheMeteringPointsOfASensorAreReadAndWritten()
        {
            Connect();
            Form Dialog = OpenTileMenu(Tile(2), "ConfigurePhase_Click");
            // The dialog's first control shows the sensor ID followed by its three metering
            // points.
            Assert.Equal("2|L1|L2|L3", m_App.UI(() => App.Shown(Dialog.Controls[0])));
            m_App.UI(() =>
            {
                // The editor list is fetched again for each step, because the dialog may rebuild
                // its controls when a selection changes.
                App.FindAll<BCEnumEditor>(Dialog)[2].ValueControl.SelectedIndex = 0;
                App.FindAll<BCEnumEditor>(Dialog)[0].ValueControl.SelectedIndex = 3;
                // Detection keeps the first metering point as chosen and gives the others L1, L2.
                App.FindAll<BCButton>(Dialog).Single(b => b.Text == "Detect").PerformClick();
                ((BCDialog)Dialog).CloseOK();
            });
            // The write reaches the server after the dialog closes, so the test polls until the
            // value chosen for the first point (3) arrives before comparing the whole array;
            // `Sensors[1]` is the sensor with ID 2.
            App.WaitFor(() => m_Server.Unit.Sensors[1].Phase[1] == 3);
            Assert.Equal(new[] { 0, 3, 1, 2 }, m_Server.Unit.Sensors[1].Phase);
        }

        [Fact]
        public void TheSensorConfigurationIsRead()
        {
            Connect();
            Form Dialog = OpenTileMenu(Tile(1), "ConfigureSensor_Click");
            string Shown = m_App.UI(() =>
            {
                Press(Dialog, "Read");
                return App.Shown(Dialog);
            });
            m_App.CloseDialog(Dialog);
            // Joined display of sensor 1 after Read, from its ID through to its date.
            Assert.Equal("1|9GZ000242|V2.00.001|V2.01.003|1|5|1|20000001|10.03.2024", Shown);

            // In development mode the serial number can be written.
            typeof(SSTConfigurationSensor).GetField("m_Development", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Tile(1), true);
            // The flag is set on the tile before the dialog is opened again, so the new dialog
            // sees development mode.
            Dialog = OpenTileMenu(Tile(1), "ConfigureSensor_Click");
            m_App.UI(() =>
            {
                Control Serial = App.Field<Control>(App.Find<SSTConfigurationSensorDetail>(Dialog), "m_SerialNumberEditor");
                App.Find<BCIntegerEditor>(Serial).Value = 20000099;
                Press(Serial, "Write");
            });
            m_App.CloseDialog(Dialog);
            Assert.Equal(20000099, m_Server.Unit.Sensors[0].SerialNumber);
        }

        [Fact]
        public void TheMeasurementsShowTheComputedValuesEverySecondUntilClosed()
        {
            Connect();
            Form Dialog = OpenTileMenu(Tile(1), "GetValues_Click");
            Control Values = App.Find<SSTConfigurationSensorValues>(Dialog);
            // Polls until the first periodic read has filled the current field, so `First` is
            // taken from real values rather than the initial zeros.
            App.WaitFor(() => m_App.UI(() => App.Field<BCFloatEditor>(Values, "m_CurrentEditorSecond").ValueControl.Text) != "0");
            string First = m_App.UI(() => App.Shown(Values));
            // 2.5 s spans at least two one-second refreshes, so the shown values must differ
            // between `First` and `Later`.
            Thread.Sleep(2500);
            string Later = m_App.UI(() => App.Shown(Values));
            Assert.NotEqual(First, Later);
            Assert.InRange(double.Parse(m_App.UI(() => App.Field<BCFloatEditor>(Values, "m_VoltageEditor1Second").ValueControl.Text)), 230.0, 232.0);
            Assert.InRange(double.Parse(m_App.UI(() => App.Field<BCFloatEditor>(Values, "m_CurrentEditorSecond").ValueControl.Text)), 2.4, 2.6);
            m_App.CloseDialog(Dialog);
            // Counts request 0x0300 after closing; if the count has not grown 2 s later, closing
            // the dialog stopped the polling.
            int Reads = m_Server.Unit.Requests.Count(r => r == 0x0300);
            Thread.Sleep(2000);
            Assert.Equal(Reads, m_Server.Unit.Requests.Count(r => r == 0x0300));
        }
    
        /// <summary>
        /// An update file as SSTSoftwareUpdate reads it; the check sum is the CRC-32 of the code,
        /// by which the stand-in's sensors find the end of their image.
        /// </summary>
        static string UpdateFile(int BoardType, int Length, string Root = "Software")
        {
            // The random generator is seeded with `Length`, so the same length always yields the
            // same code bytes and the same CRC.
            var Code = new byte[Length];
            new Random(Length).NextBytes(Code);
            string File = Path.Combine(TestPaths.NewFolder(), "update.ssu");
            // The end address is the start plus the code length, e.g. 600 bytes give 4096 + 600 =
            // 4696; `Root` lets a test write an element name that the reader refuses.
            System.IO.File.WriteAllText(File, string.Format("<?xml version=\"1.0\"?><{0} Version=\"V2.02.000\" BoardType=\"{1}\" SoftwareKey=\"1234\" Startaddress=\"4096\" Endaddress=\"{2}\" CheckSum=\"{3}\" Code=\"{4}\" />",
                Root, BoardType, 4096 + Length, CentralUnit.CRC32(Code), Convert.ToBase64String(Code)));
            return File;
        }

        /// <summary>
        /// Chooses the file in the update dialog and presses its Update button; gives the texts of
        /// the boxes on the way, each answered Yes or OK.
        /// </summary>
        string[] Update(Form Dialog, string File)
        {
            m_App.UI(() => App.Find<BCFileSelector>(Dialog).SelectFile(File));
            BCButton Button = m_App.UI(() => App.FindAll<BCButton>(Dialog).Single(b => b.Text == "Update"));
            // `AnswerBoxes` answers each box Yes or OK, so the update runs to its end without a
            // user.
            string[] Boxes = m_App.AnswerBoxes(() => Button.PerformClick());
            m_App.CloseDialog(Dialog);
            return Boxes;
        }

        Form OpenCentralUnitUpdate()
        {
            BCButton Button = App.Field<BCButton>(m_App.Commands, "m_CentralUnitUpdateButton");
            return m_App.OpenDialog(() => Button.PerformClick(), "BCDialog");
        }

        [Fact]
        public void TheCentralUnitTakesANewFirmware()
        {
            Connect();
            // Earlier requests from connecting are cleared, so the counts below cover the update
            // alone.
            m_Server.Unit.Requests.Clear();
            string[] Boxes = Update(OpenCentralUnitUpdate(), UpdateFile(7, 600));
            Assert.Equal(2, Boxes.Length);
            Assert.Contains("New version: V2.02.000", Boxes[0]);
            Assert.Equal("The software was uploaded.", Boxes[1]);
            // `ApplicationType` and `AppVersion` are joined into one array, so a single assertion
            // compares type and version.
            Assert.Equal(new[] { 0, 2, 1, 6 }, new[] { m_Server.Unit.ApplicationType }.Concat(m_Server.Unit.AppVersion).ToArray());
            Assert.Equal(3, m_Server.Unit.Requests.Count(r => r == 0x4747));
            // Request 0x4719 must appear at or after the first 0x4747; any 0x4719 sent before it
            // does not count.
            Assert.Contains(0x4719, m_Server.Unit.Requests.SkipWhile(r => r != 0x4747));
        }

        [Fact]
        public void ASensorTakesANewFirmware()
        {
            Connect();
            // Tile 3 is the third sensor of the unit, which is why `Sensors[2]` is checked below.
            string[] Boxes = Update(OpenTileMenu(Tile(3), "UpdateSoftware_Click"), UpdateFile(5, 100));
            Assert.Equal("The software was uploaded.", Boxes.Last());
            Sensor Updated = m_Server.Unit.Sensors[2];
            Assert.Equal(new[] { 0, 1, 2, 2, 0 }, new[] { Updated.ApplicationType, Updated.Mode }.Concat(Updated.AppVersion).ToArray());
            Assert.True(Updated.FlashLocked);
        }

        [Fact]
        public void AWrongBoardTypeOrAMalformedFileIsRefused()
        {
            Connect();
            SSTPreferences Preferences = SSTSystem.TheSystem.Preferences;
            // Automatic refresh is switched on first, so the test can show that a refused update
            // leaves it on.
            m_App.UI(() => Preferences.AutomaticRefresh = true);
            try
            {
                // Board type 8 does not match the unit, which takes 7 in the firmware test; the
                // message runs straight into the connection address with no separator.
                Assert.Equal("The update file is for another board type.127.0.0.1:" + m_Server.TcpPort, Update(OpenCentralUnitUpdate(), UpdateFile(8, 600)).Single());
                Assert.Equal(0, m_Server.Unit.ApplicationType);
                Assert.True(Preferences.AutomaticRefresh);
                // The right board type under the root "Firmware" instead of "Software" is refused
                // as a wrong format, and the unit's version stays 2, 1, 5.
                Assert.Equal(new[] { "The update file has a wrong format." }, Update(OpenCentralUnitUpdate(), UpdateFile(7, 600, "Firmware")));
                Assert.Equal(new[] { 2, 1, 5 }, m_Server.Unit.AppVersion);
                Assert.True(Preferences.AutomaticRefresh);
            }
            finally
            {
                // Resets the shared preferences even when an assertion fails, so later tests in
                // the collection start with refresh off.
                m_App.UI(() => Preferences.AutomaticRefresh = false);
            }
        }

        [Fact]
        public void FindsTheCentralUnitAndUploadsItsIPConfiguration()
        {
            SSTConfiguration Configuration = SSTSystem.TheSystem.Configuration;
            FieldInfo Address = typeof(SSTConfiguration).GetField("m_DiscoveryAddress", BindingFlags.Instance | BindingFlags.NonPublic);
            string Shipped = (string)Address.GetValue(Configuration);
            // The search is sent to the test server's UDP port instead of the configured address;
            // `finally` puts the original value back.
            Address.SetValue(Configuration, "127.0.0.1:" + m_Server.UdpPort);
            try
            {
                BCButton Find = App.Field<BCButton>(m_App.Commands, "m_ScanForCentralUnitsButton");
                Form Dialog = m_App.OpenDialog(() => Find.PerformClick(), "BCDialog");
                DataGridView Grid = App.Find<BCGridView>(Dialog);
                // Reads the first grid row as '|'-joined cell texts on the UI thread; it is a
                // function, so each call sees the row as it is at that moment.
                Func<string> Row = () => m_App.UI(() => string.Join("|", Grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value))));
                Assert.Equal("iPSensor|10000001|127.0.0.1|255.0.0.0|0.0.0.0|0-1A-2B-3C-4D-5E|", Row());
                BCButton Upload = m_App.UI(() => App.FindAll<BCButton>(Dialog).Single(b => b.Text == "Upload IP configuration"));

                // Cells 3 and 4 hold the mask and the gateway; both are edited and uploaded in one
                // UI call, and the upload status is written back into the row.
                m_App.UI(() => { Grid.Rows[0].Cells[3].Value = "255.255.0.0"; Grid.Rows[0].Cells[4].Value = "127.0.0.1"; Upload.PerformClick(); });
                Assert.EndsWith("|Success", Row());
                Assert.Equal(new[] { 0x7F000001u, 0xFFFF0000u, 0x7F000001u }, new[] { m_Server.Unit.IP, m_Server.Unit.Mask, m_Server.Unit.Gateway });

                m_App.UI(() => { Grid.Rows[0].Cells[2].Value = "0.0.0.0"; Upload.PerformClick(); });
                Assert.EndsWith("|Not plausible", Row());
                Assert.Equal(0x7F000001u, m_Server.Unit.IP);

                // A key on the answer grid, then OK as a user presses it: the click moves the focus first.
                bool KeyArrived = false;
                // A handler flags the key's arrival, and the grid gets a current cell and the
                // focus, so the key sent to the window handle lands on the grid.
                m_App.UI(() => { Grid.KeyDown += delegate { KeyArrived = true; }; Grid.CurrentCell = Grid.Rows[0].Cells[1]; Grid.Focus(); });
                // The key is sent as a real keystroke to the dialog's window, and `WaitFor` blocks
                // until the grid has seen it.
                TestPaths.PressKey(m_App.UI(() => Dialog.Handle.ToString()), "F2");
                App.WaitFor(() => KeyArrived);
                // Focusing OK before clicking it moves the focus away from the grid first, as a
                // user's click would, before the dialog closes.
                m_App.UI(() => { Button OK = App.FindAll<Button>(Dialog).Single(b => b.Text == "OK"); OK.Focus(); OK.PerformClick(); });
                m_App.CloseDialog(Dialog);
                // Connecting after the dialog closes shows that the application can still reach
                // the unit.
                Connect();
            }
            finally
            {
                Address.SetValue(Configuration, Shipped);
            }
        }
    }
}
