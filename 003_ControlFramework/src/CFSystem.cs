/*
 * Singleton that owns the application's lifetime: it sets up directories and the error collector,
 * reads CFConfiguration.xml from the base directory, loads the first configured plugin through
 * CFPluginProxy, hosts its control in the main form and runs the message loop until the form
 * closes. A setup failure is shown in a message box, logged as an error and ends Start early, so
 * Main returns without showing a window. Closing is gated by the plugin: the FormClosing handler
 * cancels unless CheckFinish agrees, and only then cleans the plugin up.
 */
using System;
using System.Windows.Forms;
using ErrorCollector;
using Microsoft.Win32;
using BasicData;
using System.IO;
using System.Security.Permissions;
using System.Security;
using BasicControls;

namespace ControlFramework
{
    /// <summary>
    /// Main class of the framework
    /// </summary>
    

    internal class CFSystem
    {
        /// <summary>
        /// Global instance
        /// </summary>
        private static CFSystem s_TheSystem = null;

        
        private CFMainForm m_MainForm;
        private CFHelpMenu m_HelpMenu;
        private string m_BaseDirectory;
        private string m_LogDirectory;
        private CFPluginInterface m_PluginInterface;
        private CFPluginProxy m_ActivePlugin = null;
        private CFControlInterface m_ControlInterface;
        private ECBaseCollector m_ErrorCollector;
        private CFConfiguration m_Configuration;

        
        /// <summary>
        /// Returns the global CFSystem instance
        /// </summary>
        public static CFSystem TheSystem
        {
            get { return s_TheSystem; }
        }

        /// <summary>
        /// Initializes the global CFSystem instance
        /// </summary>
        public static void InitSystem()
        {
            // Only the first call creates the instance; later calls keep the existing one, so
            // TheSystem stays the same for everything that reads it.
            if (s_TheSystem == null)
            {
                s_TheSystem = new CFSystem();
            }
        }

        /// <summary>
        /// The base directory
        /// </summary>
        public string BaseDirectory
        {
            get { return m_BaseDirectory; }
        }

        /// <summary>
        /// The log directory
        /// </summary>
        public string LogDirectory
        {
            get { return m_LogDirectory; }
        }

        /// <summary>
        /// Control interface for plugin interchange
        /// </summary>
        public ICFControlInterface ControlInterface
        {
            get { return m_ControlInterface; }
        }

        public CFPluginInterface PluginInterface
        {
            get { return m_PluginInterface; }
        }

        public CFMainForm MainForm
        {
            get { return m_MainForm; }
        }


        /// <summary>
        /// Private constructor for static initialisation
        /// </summary>
        private CFSystem()
        {
            // The base directory is the current working directory at construction, not necessarily
            // the folder of the executable; plugins, configuration and logs are all resolved
            // against it.
            m_BaseDirectory = Directory.GetCurrentDirectory();

            m_LogDirectory = m_BaseDirectory + "\\Logs";
            m_ErrorCollector = new ECBaseCollector(
                m_LogDirectory + "\\Log_", 
                m_LogDirectory + "\\Warning_", 
                m_LogDirectory + "\\Error_",
                true);

            m_PluginInterface = new CFPluginInterface();
        }

        /// <summary>
        /// Start up of the system
        /// </summary>
        public void Start()
        {
            m_ErrorCollector.AddLog(new ECTextEntry("Start of control framework"));

            m_MainForm = new CFMainForm();

            m_HelpMenu = new CFHelpMenu();

            // This must exist before the plugin starts, because PluginInterface.ControlInterface
            // returns this field and the plugin receives PluginInterface in InitPlugin.
            m_ControlInterface = new CFControlInterface(m_MainForm, m_ErrorCollector);

            
            
            m_MainForm.FormClosing += new FormClosingEventHandler(m_MainForm_FormClosing);

            string ConfigFile = BaseDirectory + "\\CFConfiguration.xml";

            if (File.Exists(ConfigFile))
            {
                // The node types are registered before Load so the XML manager can map the
                // CF_Configuration and CF_Plugin elements to their classes.
                CFConfiguration.InitXML();

                BDXMLManager XMLManager = new BDXMLManager();
                bool LoadResult = true;
                m_Configuration = (CFConfiguration)XMLManager.Load(m_ErrorCollector, ConfigFile, ref LoadResult);

                if (!LoadResult)
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("Das Konfigurationsfile {0} kann nicht gelesen werden", ConfigFile), "Fehlende Konfiguration");
                    m_ErrorCollector.AddError(new ECTextEntry(String.Format("Das Konfigurationsfile {0} kann nicht gelesen werden", ConfigFile)));
                    return;
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Das Konfigurationsfile {0} fehlt", ConfigFile), "Fehlendes File");
                m_ErrorCollector.AddError(new ECTextEntry(String.Format("Das Konfigurationsfile {0} fehlt", ConfigFile)));
                return;
            }

            // A configuration that loads but lists no plugins is refused the same way as a missing
            // or unreadable file.
            if (m_Configuration.Plugins.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Das Konfigurationsfile {0} hat keine Plugins", ConfigFile), "Fehlerhafte Konfiguration");
                m_ErrorCollector.AddError(new ECTextEntry(String.Format("Das Konfigurationsfile {0} hat keine Plugins", ConfigFile)));
                return;
            }
      
            // Only the first plugin entry is used; e.g. with two CF_Plugin elements, the second is
            // ignored.
            m_ActivePlugin = new CFPluginProxy(m_Configuration.Plugins[0].DLLName, m_Configuration.Plugins[0].PluginName);
            if (!m_ActivePlugin.StartDLL(m_ErrorCollector))
            {
                return;
            }

            // A plugin may start without a control, which leaves the fill panel empty.
            if (m_ActivePlugin.PluginControl != null)
            {
                m_MainForm.MainControl = m_ActivePlugin.PluginControl;
            }

            // The help menu is attached after the plugin started, so it follows any menus the
            // plugin added during InitPlugin.
            m_HelpMenu.Initialize();

            try
            {
                // If the plugin called Close during startup, the message loop is skipped and Start
                // returns.
                if (!m_ControlInterface.CloseRequested)
                {
                    Application.Run(m_MainForm);
                }
 
            }
            catch (Exception e)
            {
                // An ObjectDisposedException naming CFMainForm is taken as a normal end and not
                // reported; every other exception is shown and logged with its full text.
                ObjectDisposedException TmpException = e as ObjectDisposedException;
                bool ShowMessage = true;
                if (TmpException != null)
                {
                    if (TmpException.ObjectName == "CFMainForm")
                    {
                        ShowMessage = false;
                    }
                }

                if (ShowMessage)
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("Unerwarteter Fehler: {0}", e.Message), "Fehler");
                    m_ErrorCollector.AddError(new ECTextEntry(String.Format("Unerwarteter Fehler: {0}", e.ToString())));
                }
            }

            //runs till the exit of the plugin
        }


        /// <summary>
        /// Event handler for the closing of the main form
        /// </summary>
        void m_MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // CheckFinish lets the plugin veto closing; Cleanup runs only once the close is
            // accepted, and a cancelled close leaves the plugin running.
            if (m_ActivePlugin.CheckFinish())
            {
                m_ActivePlugin.Cleanup();
            }
            else
            {
                e.Cancel = true;
            }
        }

        public void AddHelpMenuEntry(MenuItem NewMenuItem)
        {
            // Forwards to the help menu, which exists only after Start has created it.
            m_HelpMenu.AddHelpMenuEntry(NewMenuItem);
        }
    }
        
}
