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
            string Log = TestPaths.RunHostUntil(Folder, "Logs/Log_0.txt", "Trying to load");
            Assert.Contains("Start of control framework", Log);
            Assert.Contains("Transducer.dll", Log);
        }

        [Fact]
        public void AMissingConfigurationIsReported()
        {
            string Folder = TestPaths.CopyOfBin();
            File.Delete(Path.Combine(Folder, "CFConfiguration.xml"));
            Assert.Contains("CFConfiguration.xml fehlt", TestPaths.RunHostUntil(Folder, "Logs/Error_0.txt", "fehlt", "Fehlendes File"));
            Assert.True(TestPaths.LastHostEnded);
        }

        [Fact]
        public void AnUnreadableConfigurationIsReported()
        {
            string Folder = TestPaths.CopyOfBin();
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
    }
}
