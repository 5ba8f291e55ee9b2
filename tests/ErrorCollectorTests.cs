/*
 * Checks `ECBaseCollector`: an info entry is kept in `LogEntries` and written to the first log
 * file, and a log file that passes 500000 bytes rotates to the next numbered file.
 */
using System.IO;
using ErrorCollector;
using Xunit;

namespace Tests
{
    public class ErrorCollectorTests
    {
        [Fact]
        public void InfoEntriesAreKeptAndWrittenWithTheLog()
        {
            string Folder = TestPaths.NewFolder();
            // Each path is a prefix; the collector appends the file number and ".txt", so the
            // first log file is "Log_0.txt".
            var Collector = new ECBaseCollector(Path.Combine(Folder, "Log_"), Path.Combine(Folder, "Warning_"), Path.Combine(Folder, "Error_"), true);

            Collector.AddInfo(new ECInfoEntry("30 values per channel"));

            Assert.Equal("30 values per channel", Collector.LogEntries[0].Entry);
            Assert.Contains("30 values per channel", File.ReadAllText(Path.Combine(Folder, "Log_0.txt")));
            Assert.False(Collector.HasErrors);
        }

        [Fact]
        public void AFullFileRotatesToTheNext()
        {
            string Folder = TestPaths.NewFolder();
            // Only a log prefix is given; warning and error paths are null.
            var Collector = new ECBaseCollector(Path.Combine(Folder, "Log_"), null, null);
            string Line = new string('x', 1000);
            // 502 lines of 1000 characters make over 502000 characters, just past the 500000 bytes
            // that `Log_0.txt` must exceed, so at least one rotation has to happen.
            for (int i = 0; i < 502; i++)
            {
                Collector.AddLog(Line);
            }
            Assert.True(File.Exists(Path.Combine(Folder, "Log_1.txt")));
            Assert.True(new FileInfo(Path.Combine(Folder, "Log_0.txt")).Length > 500000);
        }
    }
}
