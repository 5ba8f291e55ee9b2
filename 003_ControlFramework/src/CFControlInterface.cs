/*
 * Adapts the main form and the shared error collector into the ICFControlInterface given to the
 * plugin, so plugin calls for status text, title, icon, menus and closing land on the form, while
 * help-menu entries go through the CFSystem singleton. Close sets a request flag before closing
 * the form, and CFSystem.Start reads that flag to skip Application.Run when the plugin asked to
 * close during startup.
 */
using BasicControls;
using System.Windows.Forms;
using ErrorCollector;

namespace ControlFramework
{
    internal class CFControlInterface : ICFControlInterface
    {
        private CFMainForm m_MainForm;
        private string m_Status = "";
        private bool m_CloseRequested = false;
        private IECCollector m_ErrorCollector;

        internal CFControlInterface(CFMainForm MainForm, IECCollector errorCollector)
        {
            m_MainForm = MainForm;
            m_ErrorCollector = errorCollector;
        }

        public bool CloseRequested
        {
            get { return m_CloseRequested; }
        }

        public string Status
        {
            get
            {
                return m_Status;
            }

            set
            {
                // The form's setter switches to the UI thread itself; the copy kept in m_Status
                // lets the getter answer without touching the form.
                m_MainForm.Status = value;
                m_Status = value;
    
            }
        }

        public bool EnableStatus
        {
            set
            {
                m_MainForm.EnableStatus = value;
            }
        }

        public string PluginHeader
        {
            set
            {
                m_MainForm.Text = value;
            }
        }

        public IECCollector ErrorCollector
        {
            get { return m_ErrorCollector; }
        }

        public void AddMenu(MenuItem NewMenuItem)
        {
            m_MainForm.AddMenu(NewMenuItem);
        }

        public void AddHelpMenuEntry(MenuItem NewMenuItem)
        {
            CFSystem.TheSystem.AddHelpMenuEntry(NewMenuItem);
        }

        public void SetApplicationIcon(System.Drawing.Icon Icon)
        {
            m_MainForm.Icon = Icon;
        }

        public void Close()
        {
            // Set before closing so CFSystem.Start can see the request even when the form has not
            // been run yet.
            m_CloseRequested = true;

            if (m_MainForm.InvokeRequired)
            {
                m_MainForm.Invoke(new MethodInvoker(m_MainForm.Close));
                    
            }
            else
            {
                m_MainForm.Close();
            }
        }
    }
}
