// Stand-in for the Windows editor notepad.exe, which the CSV logger starts on its file: a plain
// window that shows the text of the file it is given, read again when the file changes. Built as
// notepad.exe into bin/, where Mono finds it the way Process.Start("notepad.exe") looks for it.
using System;
using System.IO;
using System.Windows.Forms;

namespace NotepadStandIn
{
    static class Program
    {
        [STAThread]
        static void Main(string[] Arguments)
        {
            string FileName = Arguments.Length > 0 ? Arguments[0] : "";
            var Window = new Form { Text = FileName + " - Notepad (stand-in)", Width = 800, Height = 500 };
            var Text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
            Window.Controls.Add(Text);
            DateTime Shown = DateTime.MinValue;
            var Timer = new Timer { Interval = 1000 };
            EventHandler Show = delegate
            {
                if (File.Exists(FileName) && File.GetLastWriteTime(FileName) != Shown)
                {
                    Shown = File.GetLastWriteTime(FileName);
                    Text.Text = File.ReadAllText(FileName);
                }
            };
            Timer.Tick += Show;
            Show(null, EventArgs.Empty);
            Timer.Start();
            Application.Run(Window);
        }
    }
}
