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
        System.Collections.Generic.Dictionary<Form, IAsyncResult> m_Openers = new System.Collections.Generic.Dictionary<Form, IAsyncResult>();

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
        /// Starts Open on the UI thread without waiting and gives the new form (of the type named
        /// TypeName) that it shows.
        /// </summary>
        public Form OpenDialog(Action Open, string TypeName = null)
        {
            Form[] Before = UI(() => Application.OpenForms.Cast<Form>().ToArray());
            IAsyncResult Opener = MainForm.BeginInvoke(Open);
            Form Dialog = null;
            WaitFor(() => (Dialog = UI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => !Before.Contains(f) && f.Visible
                && (TypeName == null || f.GetType().Name == TypeName)))) != null);
            m_Openers[Dialog] = Opener;
            Thread.Sleep(300);
            return Dialog;
        }

        /// <summary>
        /// Closes Dialog, unless it is closed already, and waits until it is gone and the handler
        /// that opened it has gone on.
        /// </summary>
        public void CloseDialog(Form Dialog)
        {
            if (UI(() => Application.OpenForms.Cast<Form>().Contains(Dialog))) Dialog.Invoke(new Action(Dialog.Close));
            WaitFor(() => UI(() => !Application.OpenForms.Cast<Form>().Contains(Dialog)));
            // The handler that opened the dialog has run to its end.
            IAsyncResult Opener;
            if (m_Openers.TryGetValue(Dialog, out Opener)) WaitFor(() => Opener.IsCompleted, 60);
            m_Openers.Remove(Dialog);
        }

        /// <summary>
        /// Opens a dialog as OpenDialog does, hands it to Inspect on the UI thread and closes it.
        /// </summary>
        public T WithDialog<T>(Action Open, Func<Form, T> Inspect, string TypeName = null)
        {
            Form Dialog = OpenDialog(Open, TypeName);
            T Result = UI(() => Inspect(Dialog));
            CloseDialog(Dialog);
            return Result;
        }

        /// <summary>
        /// Starts Open on the UI thread and answers every message box it shows, Yes where there
        /// is a choice, until Open has returned. Gives the texts of the boxes.
        /// </summary>
        public string[] AnswerBoxes(Action Open, int Seconds = 120)
        {
            Form[] Before = UI(() => Application.OpenForms.Cast<Form>().ToArray());
            IAsyncResult Running = MainForm.BeginInvoke(Open);
            var Texts = new System.Collections.Generic.List<string>();
            DateTime End = DateTime.Now.AddSeconds(Seconds);
            while (!Running.IsCompleted)
            {
                if (DateTime.Now > End) throw new TimeoutException("still running");
                Form Box = UI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => !Before.Contains(f) && f.Visible && f.GetType().Name.Contains("MessageBox")));
                if (Box != null)
                {
                    Thread.Sleep(200);
                    Texts.Add(MessageText(Box));
                    Box.Invoke(new Action(() =>
                    {
                        Button[] Buttons = FindAll<Button>(Box);
                        (Buttons.FirstOrDefault(b => b.Text.Replace("&", "") == "Yes") ?? Buttons.First()).PerformClick();
                    }));
                    WaitFor(() => UI(() => !Application.OpenForms.Cast<Form>().Contains(Box)));
                }
                Thread.Sleep(100);
            }
            return Texts.ToArray();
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

        public static T[] FindAll<T>(Control Parent) where T : Control
        {
            var Found = new System.Collections.Generic.List<T>();
            foreach (Control Child in Parent.Controls)
            {
                if (Child is T) Found.Add((T)Child);
                Found.AddRange(FindAll<T>(Child));
            }
            return Found.ToArray();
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

        public Transducer.SSTSensorProxy Proxy
        {
            get { return Field<Transducer.SSTSensorProxy>(Transducer.SSTSystem.TheSystem, "m_SensorProxy"); }
        }

        public Control Commands
        {
            get { return Find<Transducer.SSTSensorCommandControl>(MainForm); }
        }

        /// <summary>
        /// What the editors below Parent show: the texts of its text boxes, combo boxes, check
        /// boxes and address fields.
        /// </summary>
        public static string Shown(Control Parent)
        {
            var Texts = new System.Collections.Generic.List<string>();
            foreach (Control Child in Parent.Controls)
            {
                if (Child is IPAddressControlLib.IPAddressControl) Texts.Add(Child.Text);
                else if (Child is BasicControls.NullableDateTimePicker) Texts.Add(string.Format("{0:dd.MM.yyyy}", ((BasicControls.NullableDateTimePicker)Child).Value));
                else if (Child is CheckBox) Texts.Add(((CheckBox)Child).Checked.ToString());
                else if (Child is ComboBox) Texts.Add(Convert.ToString(((ComboBox)Child).SelectedItem));
                else if (Child is TextBox) Texts.Add(Child.Text);
                else if (Child.Controls.Count > 0) Texts.Add(Shown(Child));
            }
            return string.Join("|", Texts.Where(t => t != ""));
        }

        /// <summary>
        /// Clicks a button of the command panel.
        /// </summary>
        public void Click(string Button)
        {
            UI(() => Field<BasicControls.BCButton>(Commands, Button).PerformClick());
        }

        public void ChooseTCP(string HostName)
        {
            UI(() =>
            {
                Field<BasicControls.BCEnumEditor>(Commands, "m_ConnectionSelector").ValueControl.SelectedIndex = 1;
                Field<BasicControls.BCStringEditor>(Commands, "m_IPAdressEditor").Value = HostName;
            });
        }

        public void ConnectTCP(int Port)
        {
            ChooseTCP("127.0.0.1:" + Port);
            Click("m_ConnectButton");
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
