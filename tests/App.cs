using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ControlFramework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestFramework("Tests.Startup", "Tests")]

namespace Tests
{
    /// <summary>
    /// The program, started once in this process as CFStart.Main starts it, in a copy of bin/
    /// whose text configuration also holds a second language. Tests act on its window through the UI thread.
    /// </summary>
    public class App : IDisposable
    {
        public string Folder;
        Thread m_Thread;

        public App()
        {
            Folder = Startup.Folder;
            string TextFile = Path.Combine(Folder, "SSTTextConfiguration.xml");
            File.WriteAllText(TextFile, File.ReadAllText(TextFile).Replace("  </Languages>",
                "    <Language Name=\"Deutsch\"><Texts><Text Key=\"PLUGINNAME\" Text=\"Transducer Steuerung\" /><Text Key=\"CONNECT\" Text=\"Verbinden\" /></Texts></Language>\n  </Languages>"));
            Directory.SetCurrentDirectory(Folder);
            m_Thread = new Thread(() => typeof(CFMainForm).Assembly.GetType("ControlFramework.CFStart")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null));
            m_Thread.SetApartmentState(ApartmentState.STA);
            m_Thread.IsBackground = true;
            m_Thread.Start();
            WaitFor(() => CFSystem.TheSystem != null && CFSystem.TheSystem.MainForm != null && CFSystem.TheSystem.MainForm.Visible, 30);
            Thread.Sleep(500);
        }

        public Form MainForm { get { return CFSystem.TheSystem.MainForm; } }

        /// <summary>
        /// Runs Work on the UI thread. Should it not end within a minute, because it opened a box,
        /// every form but the main window is closed and the test fails.
        /// </summary>
        public T UI<T>(Func<T> Work)
        {
            IAsyncResult Result = MainForm.BeginInvoke(Work);
            if (!Result.AsyncWaitHandle.WaitOne(60000))
            {
                foreach (Form Other in Application.OpenForms.Cast<Form>().Where(f => f != MainForm).ToArray())
                {
                    Other.BeginInvoke(new Action(Other.Close));
                }
                throw new TimeoutException("the UI thread is blocked");
            }
            return (T)MainForm.EndInvoke(Result);
        }

        public void UI(Action Work)
        {
            UI<object>(() => { Work(); return null; });
        }

        public static void WaitFor(Func<bool> Condition, int Seconds = 10)
        {
            DateTime End = DateTime.Now.AddSeconds(Seconds);
            while (!Condition())
            {
                if (DateTime.Now > End) throw new TimeoutException("condition not reached");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Starts Open on the UI thread without waiting, waits for the new form (of the type named
        /// TypeName) that it shows, hands it to Inspect on the UI thread and closes it, unless
        /// Inspect did.
        /// </summary>
        public T WithDialog<T>(Action Open, Func<Form, T> Inspect, string TypeName = null)
        {
            Form[] Before = UI(() => Application.OpenForms.Cast<Form>().ToArray());
            MainForm.BeginInvoke(Open);
            Form Dialog = null;
            WaitFor(() => (Dialog = UI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => !Before.Contains(f) && f.Visible
                && (TypeName == null || f.GetType().Name == TypeName)))) != null);
            Thread.Sleep(300);
            T Result = (T)Dialog.Invoke(new Func<T>(() => Inspect(Dialog)));
            if (UI(() => Application.OpenForms.Cast<Form>().Contains(Dialog))) Dialog.Invoke(new Action(Dialog.Close));
            WaitFor(() => UI(() => !Application.OpenForms.Cast<Form>().Contains(Dialog)));
            return Result;
        }

        /// <summary>
        /// The text of a message box as Mono's box keeps it.
        /// </summary>
        public static string MessageText(Form Box)
        {
            FieldInfo Field = Box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return Field == null ? Box.Text : (string)Field.GetValue(Box);
        }

        public static T Field<T>(object Owner, string Name)
        {
            for (Type Type = Owner.GetType(); Type != null; Type = Type.BaseType)
            {
                FieldInfo Info = Type.GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (Info != null) return (T)Info.GetValue(Owner);
            }
            throw new MissingFieldException(Owner.GetType().Name, Name);
        }

        public static T Find<T>(Control Parent) where T : Control
        {
            foreach (Control Child in Parent.Controls)
            {
                if (Child is T) return (T)Child;
                T Found = Find<T>(Child);
                if (Found != null) return Found;
            }
            return null;
        }

        public void Dispose()
        {
            try
            {
                UI(() => MainForm.Close());
                m_Thread.Join(10000);
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Runs before the tests are found: makes the copy of bin/ the program will run in and lets
    /// the tests' reference to the plug-in resolve to the file the host loads from there, by the
    /// very path the host gives.
    /// </summary>
    public class Startup : Xunit.Sdk.XunitTestFramework
    {
        public static string Folder;

        public Startup(Xunit.Abstractions.IMessageSink MessageSink) : base(MessageSink)
        {
            if (Folder != null) return;
            Folder = TestPaths.CopyOfBin();
            AppDomain.CurrentDomain.AssemblyResolve += (Sender, Args) =>
                new AssemblyName(Args.Name).Name == "Transducer" ? Assembly.LoadFile(Folder + "\\Transducer.dll") : null;
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<App>
    {
    }
}
