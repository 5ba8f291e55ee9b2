/*
 * Entry point that creates the CFSystem singleton first, since TheSystem is null until then, and
 * starts it on a single-threaded apartment as WinForms requires.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Security;

namespace ControlFramework
{
    static class CFStart
    {
        /// <summary>
        /// Startup of the system
        /// </summary>
        [STAThread]
        static void Main()
        {
            CFSystem.InitSystem();

            CFSystem.TheSystem.Start();
        }
    }

    
}
