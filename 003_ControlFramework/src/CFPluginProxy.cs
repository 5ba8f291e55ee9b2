/*
 * Loads the configured plugin DLL from the base directory, creates its PluginStart class and keeps
 * it as the ICFPluginStarter through which CFSystem starts, queries and cleans up the plugin.
 * StartDLL has to succeed before CheckFinish or the plugin control are used; it reports each
 * failure in a message box and returns false instead of throwing.
 */
using System;
using System.Reflection;
using System.Security.Permissions;
using System.Security;
using BasicControls;
using System.Windows.Forms;
using ErrorCollector;

namespace ControlFramework
{
    class CFPluginProxy
    {
        private string m_DllName;
        private string m_PluginName;

        private ICFPluginStarter m_TypedPluginStarter = null;

        private CFPluginControl m_PluginControl = null;

        public CFPluginControl PluginControl
        {
            get { return m_PluginControl; }
        }


        public CFPluginProxy(string DLLName, string PluginName)
        {
            m_DllName = DLLName;
            m_PluginName = PluginName;
        }

        /// <summary>
        /// Starts the DLL
        /// </summary>
        public bool StartDLL(IECCollector ErrorCollector)
        {
            try
            {
                string FileName = CFSystem.TheSystem.BaseDirectory + "\\" + m_DllName;

                // we need to force the framework to allow the permissions, because this is an offline application
                FileIOPermission DllFilePermission = new FileIOPermission(FileIOPermissionAccess.AllAccess, FileName);
                DllFilePermission.Assert();

                ErrorCollector.AddLog(String.Format("Trying to load {0}", FileName));

                Assembly PluginDLL = Assembly.LoadFile(FileName);

                PluginDLL.PermissionSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.AllFlags));

                bool IsFullyTrusted = PluginDLL.IsFullyTrusted;

                ErrorCollector.AddLog(String.Format("Loaded dll in state IsFullyTrusted = {0}", IsFullyTrusted));

                // The starter type is the plugin name plus .PluginStart, e.g. PluginName Viewer
                // gives Viewer.PluginStart; if no such type exists GetType returns null and
                // CreateInstance throws, which lands in the catch below.
                Type TypeToLoad = PluginDLL.GetType(m_PluginName + ".PluginStart");

                // The as cast yields null for a type that does not implement ICFPluginStarter,
                // which the else branch handles instead of an exception.
                m_TypedPluginStarter = Activator.CreateInstance(TypeToLoad) as ICFPluginStarter;

                if (m_TypedPluginStarter != null)
                {
                    ErrorCollector.AddLog(String.Format("Trying to start {0}", FileName));

                    // The plugin is initialized before its control is read, so GetPluginControl
                    // sees whatever InitPlugin set up.
                    m_TypedPluginStarter.InitPlugin(CFSystem.TheSystem.PluginInterface);

                    m_PluginControl = m_TypedPluginStarter.GetPluginControl;
                }
                else
                {
                    MessageBox.Show("No correct plugin starter class available", "Exception loading DLL: " + m_DllName);
                    return false;
                }

            }
            catch (Exception ex)
            {
                BCBigMessageBox TheMessageBox = new BCBigMessageBox(ex.ToString(), "Exception loading DLL: " + m_DllName);
                TheMessageBox.ShowDialog();
                return false;
            }

            return true;
        }

        public void Cleanup()
        {
            if (m_TypedPluginStarter != null)
            {
                // A wait cursor is shown while the plugin cleans up, as this call runs
                // synchronously on the UI thread inside form closing.
                Cursor.Current = Cursors.WaitCursor;
                m_TypedPluginStarter.CleanupPlugin();
                Cursor.Current = Cursors.Default;
            }
        }

        public bool CheckFinish()
        {
            return m_TypedPluginStarter.CheckFinish();
        }
 
    }
}
