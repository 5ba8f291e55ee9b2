using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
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
        /// Starts the host in Folder as the README does.
        /// </summary>
        public static Process StartHost(string Folder)
        {
            var Start = new ProcessStartInfo("mono", "ControlFramework.exe");
            Start.WorkingDirectory = Folder;
            Start.UseShellExecute = false;
            Start.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(Start);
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
            string[] Boxes = Windows(Title);
            foreach (string Window in Boxes)
            {
                PressKey(Window, "Return");
            }
            return Boxes.Length > 0;
        }

        /// <summary>
        /// Gives the X window Window the focus and presses Key in it.
        /// </summary>
        public static void PressKey(string Window, string Key)
        {
            Run("xdotool", "windowfocus --sync " + Window);
            Run("xdotool", "key --window " + Window + " " + Key);
        }

        /// <summary>
        /// Raises the X window Window and clicks at Place, counted from its top left corner.
        /// </summary>
        public static void ClickIn(string Window, System.Drawing.Point Place)
        {
            Run("xdotool", "windowraise " + Window);
            Run("xdotool", "mousemove --window " + Window + " " + Place.X + " " + Place.Y + " click 1");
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
            string FileName = Path.Combine(Folder, LogFile);
            string Content = "";
            using (Process Host = StartHost(Folder))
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

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr Name);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr Display, string Name, bool OnlyIfExists);
        [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr Display, IntPtr Window, bool Propagate, IntPtr Mask, byte[] Event);
        [DllImport("libX11.so.6")] static extern int XFlush(IntPtr Display);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr Display);

        /// <summary>
        /// The ids of the windows whose title starts with Title.
        /// </summary>
        public static string[] Windows(string Title)
        {
            return Run("xdotool", "search --onlyvisible --name \"^" + Title + "\"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The first window titled Title that is not one of Others, or null.
        /// </summary>
        public static string NewWindow(string Title, string[] Others)
        {
            return Array.Find(Windows(Title), w => Array.IndexOf(Others, w) < 0);
        }

        /// <summary>
        /// Asks the first window titled Title that is not one of Others to close, as a window
        /// manager does: a WM_DELETE_WINDOW client message.
        /// </summary>
        public static bool CloseWindow(string Title, string[] Others)
        {
            string Window = NewWindow(Title, Others);
            if (Window == null) return false;
            IntPtr Display = XOpenDisplay(IntPtr.Zero);
            var Event = new byte[192];
            BitConverter.GetBytes(33).CopyTo(Event, 0);                          // ClientMessage
            BitConverter.GetBytes(long.Parse(Window)).CopyTo(Event, 32);
            BitConverter.GetBytes(XInternAtom(Display, "WM_PROTOCOLS", false).ToInt64()).CopyTo(Event, 40);
            BitConverter.GetBytes(32).CopyTo(Event, 48);                         // format
            BitConverter.GetBytes(XInternAtom(Display, "WM_DELETE_WINDOW", false).ToInt64()).CopyTo(Event, 56);
            XSendEvent(Display, new IntPtr(long.Parse(Window)), false, IntPtr.Zero, Event);
            XFlush(Display);
            XCloseDisplay(Display);
            return true;
        }
    }
}
