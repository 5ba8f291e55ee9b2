/*
 * Runs the real host as its own process in a fresh copy of bin and checks what it writes to its
 * logs and preferences. Each test first changes that copy by deleting or corrupting a file or by
 * writing preferences. TestPaths.RunHostUntil then polls a log file for a text and presses Return
 * in any box with the given title. It ends the host either way, and LastHostEnded tells whether
 * the host quit on its own.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void TheHostLogsItsStartAndLoadsThePlugin()
        {
            string Folder = TestPaths.CopyOfBin();
            // Log_0.txt is polled until it holds the plugin-loading text, so the start line has
            // been written by then.
            string Log = TestPaths.RunHostUntil(Folder, "Logs/Log_0.txt", "Trying to load");
            Assert.Contains("Start of control framework", Log);
            Assert.Contains("Transducer.dll", Log);
        }

        [Fact]
        public void AMissingConfigurationIsReported()
        {
            string Folder = TestPaths.CopyOfBin();
            // With the configuration gone, the host must log the error and show a box titled
            // Fehlendes File. It must then quit once Return closes that box.
            File.Delete(Path.Combine(Folder, "CFConfiguration.xml"));
            Assert.Contains("CFConfiguration.xml fehlt", TestPaths.RunHostUntil(Folder, "Logs/Error_0.txt", "fehlt", "Fehlendes File"));
            Assert.True(TestPaths.LastHostEnded);
        }

        [Fact]
        public void AnUnreadableConfigurationIsReported()
        {
            string Folder = TestPaths.CopyOfBin();
            // An unclosed root element leaves the file present but unreadable as XML, which takes
            // a different path from the missing-file case.
            File.WriteAllText(Path.Combine(Folder, "CFConfiguration.xml"), "<CF_Configuration>");
            Assert.Contains("kann nicht gelesen werden", TestPaths.RunHostUntil(Folder, "Logs/Error_0.txt", "gelesen", "Fehlende Konfiguration"));
            Assert.True(TestPaths.LastHostEnded);
        }
    
        [Theory]
        [InlineData("SSTConfiguration.xml")]
        [InlineData("SSTTextConfiguration.xml")]
        public void AMissingPluginFileIsReportedAndTheProgramEnds(string FileName)
        {
            string Folder = TestPaths.CopyOfBin();
            File.Delete(Path.Combine(Folder, FileName));
            Assert.Contains(FileName + " fehlt", TestPaths.RunHostUntil(Folder, "Logs/Error_0.txt", "fehlt", "Fehlendes File"));
            Assert.True(TestPaths.LastHostEnded);
        }
    
        [Fact]
        public void ClosingTheWindowKeepsThePreferencesAndEndsTheProgram()
        {
            string Folder = TestPaths.CopyOfBin();
            string Preferences = Path.Combine(Folder, "Preferences", "Preferences.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(Preferences));
            // AutomaticRefresh is written as true but expected back as false, while every other
            // attribute must survive unchanged.
            File.WriteAllText(Preferences, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<SSTPreferences COMPort=\"/tmp/ttyCU\" IPAddress=\"127.0.0.1:1502\" " +
                "ModbusID=\"7\" ConnectionType=\"1\" ServiceToolBaud=\"4\" ServiceToolParity=\"1\" ServiceToolStopbits=\"2\" HostAdress=\"127.0.0.1:1503\" AutomaticRefresh=\"true\" />");
            // Windows with this title that are already open are remembered, so CloseWindow only
            // targets the new host's window.
            string[] Others = TestPaths.Windows("Transducer Control");
            using (Process Host = TestPaths.StartHost(Folder))
            {
                // The condition only holds once the window exists, has been sent WM_DELETE_WINDOW
                // and the host has exited within five seconds.
                App.WaitFor(() => TestPaths.CloseWindow("Transducer Control", Others) && Host.WaitForExit(5000), 40);
            }
            string Saved = File.ReadAllText(Preferences);
            foreach (string Attribute in new[] { "COMPort=\"/tmp/ttyCU\"", "IPAddress=\"127.0.0.1:1502\"", "ModbusID=\"7\"", "ConnectionType=\"1\"",
                "ServiceToolBaud=\"4\"", "ServiceToolParity=\"1\"", "ServiceToolStopbits=\"2\"", "HostAdress=\"127.0.0.1:1503\"", "AutomaticRefresh=\"false\"" })
            {
                Assert.Contains(Attribute, Saved);
            }
        }
    }
}
