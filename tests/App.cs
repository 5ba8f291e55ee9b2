using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ControlFramework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
            // The host loads the plug-in from this folder with LoadFile; the tests' own reference
            // to it is not copied and resolves to that same assembly.
            Folder = TestPaths.CopyOfBin();
            AppDomain.CurrentDomain.AssemblyResolve += (Sender, Args) =>
                AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == Args.Name);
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

        public T UI<T>(Func<T> Work)
        {
            return (T)MainForm.Invoke(Work);
        }

        public void UI(Action Work)
        {
            MainForm.Invoke(Work);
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

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<App>
    {
    }
}
