/*
 * Drives the main window's first tab as a user would: connecting over TCP, the COM server, a
 * serial device file or a second process, the sensor tiles, refresh, identification and dragging.
 * Tests act through the command panel `m_Commands` and the sensor list `m_List`, and then read the
 * requests and blink modes that the test server's `Unit` has logged. `Assigned`, `Unassigned` and
 * `Requests` take snapshots under the UI thread or the unit's lock, so assertions do not race the
 * application's threads. `Dispose` disconnects, clears automatic refresh and shuts the server down
 * after each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BasicControls;
using CentralUnitStandIn;
using ModbusCommunication;
using Transducer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The first tab against the stand-in central unit, driven through the command panel and the
    /// sensor list as a user drives them.
    /// </summary>
    [Collection("App")]
    public class FirstTabTests : IDisposable
    {
        App m_App;
        Server m_Server = new Server(0, 0, 0);
        Control m_Commands;
        Control m_List;

        public FirstTabTests(App App)
        {
            m_App = App;
            // The command panel and sensor list are looked up once per test; later tests assume
            // the same main form stays open.
            m_Commands = App.Find<SSTSensorCommandControl>(m_App.MainForm);
            m_List = App.Find<SSTSensorListControl>(m_App.MainForm);
        }

        public void Dispose()
        {
            if (m_App.Proxy.ConnectionAvailable != SSTSensorProxy.T_ConnectionType.NoConnection)
            {
                m_App.Click("m_ConnectButton");
            }
            // Automatic refresh is cleared on every teardown, so a failing test cannot leave the
            // scan thread running for the next one.
            m_App.UI(() => App.Field<CheckBox>(m_Commands, "m_AutomaticRefreshConfigCheckbox").Checked = false);
            m_Server.Dispose();
        }

        bool Enabled(string Button)
        {
            // `Enabled` reads the button's state on the UI thread.
            return m_App.UI(() => App.Field<BCButton>(m_Commands, Button).Enabled);
        }

        /// <summary>
        /// Serial line settings as the service tool dialog sets them.
        /// </summary>
        void ChooseSerial(string COMPort, int ModbusID)
        {
            m_App.UI(() =>
            {
                // Selector index 0 is set together with the Modbus ID, before the settings dialog
                // is opened.
                App.Field<BCEnumEditor>(m_Commands, "m_ConnectionSelector").ValueControl.SelectedIndex = 0;
                App.Field<BCSelectionEditor>(m_Commands, "m_ModbusIDSelector").ValueControl.SelectedIndex = ModbusID;
            });
            Button Settings = App.Field<BCButton>(m_Commands, "m_ServiceToolConfigButton");
            m_App.WithDialog(() => Settings.PerformClick(), Dialog =>
            {
                SSTServiceToolConfig Config = App.Find<SSTServiceToolConfig>(Dialog);
                App.Field<BCStringEditor>(Config, "m_COMPortEditor").Value = COMPort;
                // The host address points at the server's RTU port, which the COM server path
                // connects to.
                App.Field<BCStringEditor>(Config, "m_HostAdressEditor").Value = "127.0.0.1:" + m_Server.RtuPort;
                App.Field<BCEnumEditor>(Config, "m_ServiceToolParityEditor").ValueControl.SelectedIndex = 1;
                ((BCDialog)Dialog).CloseOK();
                // The return value only satisfies `WithDialog`'s result type and is not used.
                return 0;
            });
        }

        List<SSTConfigurationSensor> Assigned()
        {
            // The copy is made on the UI thread, so later rebuilding of the list cannot change
            // what the test is comparing.
            return m_App.UI(() => new List<SSTConfigurationSensor>(App.Field<List<SSTConfigurationSensor>>(m_List, "m_AssignedSensors")));
        }

        List<SSTConfigurationSensor> Unassigned()
        {
            return m_App.UI(() => new List<SSTConfigurationSensor>(App.Field<List<SSTConfigurationSensor>>(m_List, "m_UnassignedSensors")));
        }

        int[] Requests(int Request)
        {
            // The server thread appends to `Requests` while the test reads, hence the lock taken
            // around the read.
            lock (m_Server.Unit.Lock) return m_Server.Unit.Requests.Where(r => r == Request).ToArray();
        }

        [Fact]
        public void ConnectsOverTCPAndShowsTheSensorsOnTheirPlaces()
        {
            // A sensor with ID 12 is added before connecting; it ends up among the unassigned
            // tiles, identified by its serial number.
            m_Server.Unit.Sensors.Add(new Sensor(20000012, 12, 12));
            m_App.ConnectTCP(m_Server.TcpPort);

            Assert.Equal(SSTSensorProxy.T_ConnectionType.Application, m_App.Proxy.ConnectionAvailable);
            // Each blink request is a pair of serial number and mode; the first one after
            // connecting asks for the standard mode.
            Assert.Equal((int)MCModbusServiceMessageMeterSetBlinkMode.T_BlinkMode.BlinkMode_Standard, m_Server.Unit.BlinkRequests[0][1]);
            Assert.Equal(new[] { 1, 2, 3 }, Assigned().Select(s => s.SensorID).ToArray());
            Assert.Equal(new[] { 20000012 }, Unassigned().Select(s => s.SerialNumber).ToArray());
            // The second tile must sit exactly on the second place of the list.
            Point Place = m_App.UI(() => App.Field<SSTConfigurationSensorPlace[]>(m_List, "m_SensorPlaces")[1].Location);
            SSTConfigurationSensor Second = Assigned()[1];
            Assert.Equal(Place, m_App.UI(() => Second.Location));
            Assert.Equal("Disconnect", m_App.UI(() => App.Field<BCButton>(m_Commands, "m_ConnectButton").Text));
            Assert.True(Enabled("m_RefreshButton") && Enabled("m_ResetConfigButton") && Enabled("m_CentralUnitConfigButton") && Enabled("m_CentralUnitUpdateButton"));
            Assert.False(Enabled("m_ServiceToolConfigButton"));
        }

        [Fact]
        public void DisconnectingStoresTheChangesEmptiesTheListAndClosesTheLink()
        {
            m_App.ConnectTCP(m_Server.TcpPort);
            m_App.Click("m_ConnectButton");

            // The last blink request sent while disconnecting asks the unit to show active sensors
            // and store the changes.
            Assert.Equal((int)MCModbusServiceMessageMeterSetBlinkMode.T_BlinkMode.ShowActiveAndStoreChanges, m_Server.Unit.BlinkRequests.Last()[1]);
            Assert.Empty(Assigned());
            // The TCP interface's connected-to address is null after the link is closed.
            Assert.Null(App.Field<string>(App.Field<MCTCPInterface>(m_App.Proxy, "m_TCPSensor"), "m_ConnectedTo"));
            Assert.Equal("Connect", m_App.UI(() => App.Field<BCButton>(m_Commands, "m_ConnectButton").Text));
            Assert.False(Enabled("m_RefreshButton"));
        }

        [Fact]
        public void ClosingTheProgramWhileConnectedStoresTheChanges()
        {
            string Folder = TestPaths.CopyOfBin();
            Directory.CreateDirectory(Path.Combine(Folder, "Preferences"));
            // The copied program reads these preferences at start and connects over TCP to this
            // test's server.
            File.WriteAllText(Path.Combine(Folder, "Preferences", "Preferences.xml"), "<SSTPreferences ConnectionType=\"1\" IPAddress=\"127.0.0.1:" + m_Server.TcpPort + "\" />");
            // The Connect button's place in the window, as this process's window shows it.
            Point Connect = m_App.UI(() =>
            {
                Control Button = App.Field<BCButton>(m_Commands, "m_ConnectButton");
                Point Centre = Button.PointToScreen(new Point(Button.Width / 2, Button.Height / 2));
                // The button's centre relative to the window's top-left corner, e.g. a centre at
                // screen (300, 200) in a window at (100, 50) gives (200, 150); the same offset is
                // clicked in the other process's window.
                return new Point(Centre.X - m_App.MainForm.Left, Centre.Y - m_App.MainForm.Top);
            });
            // The windows already open are recorded, so `NewWindow` can tell the started program's
            // window from them.
            string[] Others = TestPaths.Windows("Transducer Control");
            using (Process Host = TestPaths.StartHost(Folder))
            {
                string Window = null;
                App.WaitFor(() => (Window = TestPaths.NewWindow("Transducer Control", Others)) != null, 40);
                // Clicked again only while the window has not taken the click.
                App.WaitFor(() =>
                {
                    TestPaths.ClickIn(Window, Connect);
                    // Each attempt waits up to 3 s for a blink request; the click is repeated only
                    // while none has arrived, for at most 40 attempts.
                    return SpinWait.SpinUntil(() => m_Server.Unit.BlinkRequests.Count > 0, 3000);
                }, 40);
                // The window is closed while still connected, and the test waits for the process
                // to exit before checking what the unit received.
                App.WaitFor(() => TestPaths.CloseWindow("Transducer Control", Others) && Host.WaitForExit(5000), 40);
            }
            Assert.Equal((int)MCModbusServiceMessageMeterSetBlinkMode.T_BlinkMode.ShowActiveAndStoreChanges, m_Server.Unit.BlinkRequests.Last()[1]);
        }

        /// <summary>
        /// Sets SerialComServer as SSTConfiguration.xml gives it and makes the serial interface
        /// anew, as the start does.
        /// </summary>
        void UseComServer(bool ComServer)
        {
            typeof(SSTConfiguration).GetField("m_SerialComServer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(SSTSystem.TheSystem.Configuration, ComServer ? "true" : "false");
            // The serial interface is cleared so that `SetSensorInterface` builds it again under
            // the new setting.
            typeof(SSTSensorProxy).GetField("m_SerialSensor", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m_App.Proxy, null);
            m_App.UI(() => typeof(SSTSensorProxy).GetMethod("SetSensorInterface", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m_App.Proxy, new object[] { false }));
        }

        [Fact]
        public void ConnectsOverTheComServer()
        {
            UseComServer(true);
            try
            {
                ChooseSerial("COM1", 1);
                SSTSensorCommandControl Chosen = (SSTSensorCommandControl)m_Commands;
                // The panel must report the parity index and host address that the settings dialog
                // set.
                Assert.Equal(new object[] { 1, "127.0.0.1:" + m_Server.RtuPort }, m_App.UI(() => new object[] { Chosen.ServiceToolParityIndex, Chosen.ServiceToolHostAddress }));
                m_App.Click("m_ConnectButton");
                Assert.Equal(new[] { 1, 2, 3 }, Assigned().Select(s => s.SensorID).ToArray());
                m_App.Click("m_ConnectButton");
            }
            finally
            {
                UseComServer(false);
            }
        }

        [Fact]
        public void ConnectsOverASerialDeviceFile()
        {
            string Device = Path.Combine(TestPaths.NewFolder(), "ttyCU");
            // socat creates a pseudo terminal linked at `Device` and bridges it to the server's
            // RTU port, so the application talks to the server through a serial device file.
            using (Process Socat = Process.Start(new ProcessStartInfo("socat", "pty,link=" + Device + ",raw,echo=0 tcp:127.0.0.1:" + m_Server.RtuPort) { UseShellExecute = false }))
            {
                try
                {
                    // The link appears only once socat is running, so the test waits for it before
                    // choosing the port.
                    App.WaitFor(() => File.Exists(Device));
                    ChooseSerial(Device, 1);
                    m_App.Click("m_ConnectButton");
                    Assert.Equal(new[] { 1, 2, 3 }, Assigned().Select(s => s.SensorID).ToArray());
                    SSTConfigurationSensor Third = Assigned()[2];
                    Assert.Equal(m_App.UI(() => App.Field<SSTConfigurationSensorPlace[]>(m_List, "m_SensorPlaces")[2].Location), m_App.UI(() => Third.Location));
                }
                finally
                {
                    // socat is killed even if an assertion fails, so it does not keep holding the
                    // RTU port.
                    Socat.Kill();
                }
            }
        }

        [Fact]
        public void ACentralUnitInItsLoaderOnlyOffersTheUpdateAndIsKeptAlive()
        {
            // Application type 1 and the loader setting together make the connection come up as
            // Loader.
            m_Server.Unit.ApplicationType = 1;
            FieldInfo Loader = typeof(SSTConfiguration).GetField("m_LoaderCommunication", BindingFlags.Instance | BindingFlags.NonPublic);
            Loader.SetValue(SSTSystem.TheSystem.Configuration, "true");
            try
            {
                m_App.ConnectTCP(m_Server.TcpPort);
                Assert.Equal(SSTSensorProxy.T_ConnectionType.Loader, m_App.Proxy.ConnectionAvailable);
                Assert.True(Enabled("m_CentralUnitUpdateButton"));
                Assert.False(Enabled("m_RefreshButton") || Enabled("m_ResetConfigButton") || Enabled("m_CentralUnitConfigButton"));
                int Before = Requests(0x4734).Length;
                Thread.Sleep(2500);
                // While connected in loader mode, request 0x4734 arrives 2 to 4 times within 2.5
                // s; after disconnecting, the count must not grow at all.
                Assert.InRange(Requests(0x4734).Length - Before, 2, 4);
                m_App.Click("m_ConnectButton");
                Before = Requests(0x4734).Length;
                Thread.Sleep(2500);
                Assert.Equal(Before, Requests(0x4734).Length);
            }
            finally
            {
                Loader.SetValue(SSTSystem.TheSystem.Configuration, "false");
            }
        }

        [Fact]
        public void RefreshShowsAddedSensorsAndTheScanThreadDoesItAutomatically()
        {
            m_App.ConnectTCP(m_Server.TcpPort);
            // The lock keeps the server from reading the sensor list while it is being extended.
            lock (m_Server.Unit.Lock) m_Server.Unit.Sensors.Add(new Sensor(20000004, 4, 3));
            m_App.Click("m_RefreshButton");
            Assert.Equal(new[] { 1, 2, 3, 4 }, Assigned().Select(s => s.SensorID).ToArray());

            m_App.UI(() => App.Field<CheckBox>(m_Commands, "m_AutomaticRefreshConfigCheckbox").Checked = true);
            // This sensor has `Mode` 0; the colour check below samples its tile as
            // `Unsynchronized`.
            lock (m_Server.Unit.Lock) m_Server.Unit.Sensors.Add(new Sensor(20000005, 5, 3) { Mode = 0 });
            // The test waits up to 15 for the scan thread to find the fifth sensor, and refresh is
            // switched off again at once.
            App.WaitFor(() => Assigned().Count == 5, 15);
            m_App.UI(() => App.Field<CheckBox>(m_Commands, "m_AutomaticRefreshConfigCheckbox").Checked = false);

            // The blink thread colours the tiles by their sensor modes; a tile under the pointer
            // would stay blue.
            MovePointer(Point.Empty);
            SSTConfigurationSensor Measuring = Assigned()[0], Unsynchronized = Assigned()[4];
            var Colours = new HashSet<Color>();
            var Other = new HashSet<Color>();
            // 40 samples 50 ms apart cover about 2 s, so the blinking tile shows both green and
            // white within the run.
            for (int i = 0; i < 40; i++)
            {
                Colours.Add(m_App.UI(() => Measuring.BackColor));
                Other.Add(m_App.UI(() => Unsynchronized.BackColor));
                Thread.Sleep(50);
            }
            Assert.Contains(Color.Green, Colours);
            Assert.Contains(Color.White, Colours);
            Assert.Contains(Color.Red, Other);
        }

        [Fact]
        public void RestartingTheIdentificationPollsUntilItEndsAndRebuildsTheTiles()
        {
            m_App.ConnectTCP(m_Server.TcpPort);
            SSTConfigurationSensor Before = Assigned()[0];
            m_App.Click("m_ResetConfigButton");
            int[] Requests;
            lock (m_Server.Unit.Lock) Requests = m_Server.Unit.Requests.ToArray();
            // Three 0x4749 requests must come directly before the first 0x4717, and three 0x4719
            // requests must follow from it onward.
            int Start = Array.IndexOf(Requests, 0x4717);
            Assert.True(Start > 0);
            Assert.Equal(new[] { 0x4749, 0x4749, 0x4749 }, Requests.Skip(Start - 3).Take(3).ToArray());
            Assert.Equal(3, Requests.Skip(Start).Count(r => r == 0x4719));
            Assert.Equal(0, m_Server.Unit.OperationMode);
            Assert.Equal(new[] { 1, 2, 3 }, Assigned().Select(s => s.SensorID).ToArray());
            // The tile at the first place is a new object, so the tiles were rebuilt rather than
            // reused.
            Assert.NotSame(Before, Assigned()[0]);
        }

        [Fact]
        public void HoveringATileShowsItsSensor()
        {
            m_App.ConnectTCP(m_Server.TcpPort);
            SSTConfigurationSensor Tile = Assigned()[1];
            MethodInfo Enter = typeof(SSTConfigurationSensor).GetMethod("SSTConfigurationSensor_MouseEnter", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo Leave = typeof(SSTConfigurationSensor).GetMethod("SSTConfigurationSensor_MouseLeave", BindingFlags.Instance | BindingFlags.NonPublic);
            m_App.UI(() => Enter.Invoke(Tile, new object[] { Tile, EventArgs.Empty }));
            // Entering the tile asks the unit to blink that sensor's serial number in
            // identification mode; leaving it returns the unit to the standard mode.
            Assert.Equal(new[] { 20000002, (int)MCModbusServiceMessageMeterSetBlinkMode.T_BlinkMode.BlinkMode_Identification }, m_Server.Unit.BlinkRequests.Last());
            m_App.UI(() => Leave.Invoke(Tile, new object[] { Tile, EventArgs.Empty }));
            Assert.Equal((int)MCModbusServiceMessageMeterSetBlinkMode.T_BlinkMode.BlinkMode_Standard, m_Server.Unit.BlinkRequests.Last()[1]);
        }

        /// <summary>
        /// Presses the mouse on Tile, moves the pointer onto Target and releases it there.
        /// </summary>
        void Drag(SSTConfigurationSensor Tile, Control Target)
        {
            // The pointer is moved onto the target before the handlers are called, so the mouse-up
            // handler finds the pointer over the drop target.
            MovePointer(m_App.UI(() => Target.PointToScreen(new Point(Target.Width / 2, Target.Height / 2))));
            MethodInfo Down = typeof(SSTConfigurationSensor).GetMethod("SSTConfigurationSensor_MouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo Up = typeof(SSTConfigurationSensor).GetMethod("SSTConfigurationSensor_MouseUp", BindingFlags.Instance | BindingFlags.NonPublic);
            var Left = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
            m_App.UI(() =>
            {
                Down.Invoke(Tile, new object[] { Tile, Left });
                Up.Invoke(Tile, new object[] { Tile, Left });
            });
            // The pointer is moved away afterwards, so no tile stays under it and keeps its hover
            // colour.
            MovePointer(Point.Empty);
        }

        static void MovePointer(Point Screen)
        {
            // `--sync` makes xdotool wait until the pointer has arrived, and `WaitForExit` blocks
            // until then.
            Process.Start(new ProcessStartInfo("xdotool", "mousemove --sync " + Screen.X + " " + Screen.Y) { UseShellExecute = false }).WaitForExit();
        }

        [Fact]
        public void DraggingATileSetsTheIDsOfTheSensorsThatMove()
        {
            // Sensor IDs 9 and 10 are set before connecting, so the sorted tiles are 3, 9, 10.
            lock (m_Server.Unit.Lock) { m_Server.Unit.Sensors[0].SensorID = 9; m_Server.Unit.Sensors[1].SensorID = 10; }
            m_App.ConnectTCP(m_Server.TcpPort);
            Assert.Equal(new[] { 3, 9, 10 }, Assigned().Select(s => s.SensorID).ToArray());

            // Dragging the tile with ID 3 onto the tile with ID 9 gives sensor 20000003 ID 9,
            // moves 20000001 to ID 10 and sets 20000002 to 255, which leaves it unassigned.
            Drag(Assigned()[0], Assigned()[1]);
            Assert.Equal(new[] { 9, 10 }, Assigned().Select(s => s.SensorID).ToArray());
            Assert.Equal(new[] { 20000003, 20000001 }, Assigned().Select(s => s.SerialNumber).ToArray());
            Assert.Equal(new[] { 10, 255, 9 }, m_Server.Unit.Sensors.Select(s => s.SensorID).ToArray());
            Assert.Equal(20000002, Unassigned().Single().SerialNumber);

            // Dropping the unassigned tile on the first place gives its sensor ID 1.
            Drag(Unassigned()[0], m_App.UI(() => App.Field<SSTConfigurationSensorPlace[]>(m_List, "m_SensorPlaces")[0]));
            Assert.Equal(1, m_Server.Unit.Sensors[1].SensorID);
            Assert.Equal(new[] { 1, 9, 10 }, Assigned().Select(s => s.SensorID).ToArray());
            // A sensor in normal mode no longer shows the error it had while unassigned.
            SSTConfigurationSensor Moved = Assigned()[0];
            Assert.Equal(BlinkIndicatorType.Normal, m_App.UI(() => Moved.BlinkIndicatorType));
        }

        [Fact]
        public void AFailedConnectionShowsTheErrorWithTheIDAndStaysDisconnected()
        {
            // The server is shut down first, so connecting to its TCP port fails.
            m_Server.Dispose();
            m_App.ChooseTCP("127.0.0.1:" + m_Server.TcpPort);
            Button Connect = App.Field<BCButton>(m_Commands, "m_ConnectButton");
            Assert.Equal("The central unit cannot be reached: 127.0.0.1:" + m_Server.TcpPort,
                m_App.WithDialog(() => Connect.PerformClick(), App.MessageText));
            App.WaitFor(() => m_App.UI(() => Connect.Text) == "Connect");
            Assert.Equal(SSTSensorProxy.T_ConnectionType.NoConnection, m_App.Proxy.ConnectionAvailable);

            // The field is given a new server, so `Dispose` shuts down this one instead of the
            // closed one.
            m_Server = new Server(0, 0, 0);
            ChooseSerial("COM1", 5);
            UseComServer(true);
            try
            {
                // Over the COM server with Modbus ID 5, the error names the ID instead of an
                // address.
                Assert.Equal("The central unit cannot be reached: 5", m_App.WithDialog(() => Connect.PerformClick(), App.MessageText));
                Assert.Equal(SSTSensorProxy.T_ConnectionType.NoConnection, m_App.Proxy.ConnectionAvailable);
            }
            finally
            {
                UseComServer(false);
            }
        }
    }
}
