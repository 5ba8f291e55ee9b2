using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// Where the checkout and the program folder are, and a copy of the program folder to run
    /// the host in.
    /// </summary>
    static class TestPaths
    {
        public static string Root
        {
            get
            {
                string Directory = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(Directory, "Transducer.sln")))
                {
                    Directory = Path.GetDirectoryName(Directory.TrimEnd('/'));
                }
                return Directory;
            }
        }

        public static string Bin { get { return Path.Combine(Root, "bin"); } }

        public static string NewFolder()
        {
            string Folder = Path.Combine(Path.GetTempPath(), "sst-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            return Folder;
        }

        /// <summary>
        /// A copy of bin/ without its logs and preferences.
        /// </summary>
        public static string CopyOfBin()
        {
            string Folder = NewFolder();
            foreach (string File in Directory.GetFiles(Bin))
            {
                System.IO.File.Copy(File, Path.Combine(Folder, Path.GetFileName(File)));
            }
            return Folder;
        }

        /// <summary>
        /// Whether the host of the last RunHostUntil ended by itself after the text appeared.
        /// </summary>
        public static bool LastHostEnded;

        /// <summary>
        /// Presses Return in each window whose title starts with Title, as a user closes a box.
        /// </summary>
        public static bool PressReturnIn(string Title)
        {
            string Windows = Run("xdotool", "search --name \"^" + Title + "\"").Trim();
            foreach (string Window in Windows.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Run("xdotool", "windowfocus --sync " + Window);
                Run("xdotool", "key --window " + Window + " Return");
            }
            return Windows != "";
        }

        static string Run(string Program, string Arguments)
        {
            var Start = new ProcessStartInfo(Program, Arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process Child = Process.Start(Start))
            {
                string Output = Child.StandardOutput.ReadToEnd();
                Child.WaitForExit(5000);
                return Output;
            }
        }

        /// <summary>
        /// Starts the host in Folder as the README does and waits until the file holds Text or the
        /// time is up, closing the boxes titled BoxTitle on the way; the host is ended either way.
        /// Returns the file's text.
        /// </summary>
        public static string RunHostUntil(string Folder, string LogFile, string Text, string BoxTitle = null, int Seconds = 30)
        {
            var Start = new ProcessStartInfo("mono", "ControlFramework.exe");
            Start.WorkingDirectory = Folder;
            Start.UseShellExecute = false;
            Start.EnvironmentVariables["MONO_IOMAP"] = "all";
            string FileName = Path.Combine(Folder, LogFile);
            string Content = "";
            using (Process Host = Process.Start(Start))
            {
                DateTime End = DateTime.Now.AddSeconds(Seconds);
                while (DateTime.Now < End && !Content.Contains(Text))
                {
                    Thread.Sleep(200);
                    if (BoxTitle != null) PressReturnIn(BoxTitle);
                    try { Content = File.ReadAllText(FileName); } catch (IOException) { }
                }
                LastHostEnded = Host.WaitForExit(Content.Contains(Text) ? 10000 : 0);
                if (!Host.HasExited) Host.Kill();
            }
            return Content;
        }
    }
}
