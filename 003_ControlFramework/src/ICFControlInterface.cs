using System.Windows.Forms;
using System.Drawing;
using ErrorCollector;

namespace ControlFramework
{
    /// <summary>
    /// Services the host offers a running plugin for changing the main window and logging.
    /// </summary>
    public interface ICFControlInterface
    {

        /// <summary>
        /// Sets a new Status line on the control
        /// </summary>
        string Status
        {
            get;
            set;
        }

        /// <summary>
        /// Sets if the status should be displayed
        /// </summary>
        bool EnableStatus
        {
            set;
        }

        /// <summary>
        /// Sets a new header line
        /// </summary>
        string PluginHeader
        {
            set;
        }

        /// <summary>
        /// The Error Collector
        /// </summary>
        IECCollector ErrorCollector
        {
            get;
        }

        /// <summary>
        /// Adds a new menu item to the main
        /// </summary>
        void AddMenu(MenuItem NewMenuItem);
        
        /// <summary>
        /// adds a help menu entry
        /// </summary>
        void AddHelpMenuEntry(MenuItem NewMenuItem);

        /// <summary>
        /// Sets a new icon for the application
        /// </summary>
        void SetApplicationIcon(Icon Icon);

        /// <summary>
        /// closes the application
        /// </summary>
        void Close();
    }
}
