/*
 * Builds the main form's Help menu: an Info entry that shows the name and version of the running
 * assembly and of every loadable DLL below the base directory in a read-only dialog, plus entries
 * the plugin adds. The menu item exists from construction, so AddHelpMenuEntry works before
 * Initialize; Initialize then appends Info and attaches the menu, which places entries added
 * earlier above Info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasicControls;
using BasicInterfaces;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace ControlFramework
{
    class CFHelpMenu
    {
        private BCMenuItem m_HelpMenu;

        public CFHelpMenu()
        {
            m_HelpMenu = new BCMenuItem("Help");
        }

        public void Initialize() 
        {
            m_HelpMenu.SetUserTextID(BCUserTextManager.UserTextManager, 100004);

            BCMenuItem SubMenu = new BCMenuItem("Info");
            SubMenu.SetUserTextID(BCUserTextManager.UserTextManager, 100005);
            
            SubMenu.Click += new EventHandler(Info_Click);

            m_HelpMenu.MenuItems.Add(SubMenu);

            CFSystem.TheSystem.MainForm.AddMenu(m_HelpMenu);
        }

        private void Info_Click(object sender, EventArgs e)
        {
            //get filenames of all libraries
            IEnumerable<string> FileNames = Directory.EnumerateFiles(CFSystem.TheSystem.BaseDirectory, "*.dll", SearchOption.AllDirectories);

            List<IBCEditor> EditorList = new List<IBCEditor>();
            
            Version CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version;
            string FullName = Assembly.GetExecutingAssembly().FullName;
            // The first row names the running assembly by the text before the first comma of its
            // full name, which is the simple name without version, culture and key.
            BCStringEditor NewStringEditor = new BCStringEditor(FullName.Substring(0, FullName.IndexOf(',')), CurrentVersion.ToString());
            NewStringEditor.ValueControl.ReadOnly = true;
            EditorList.Add(NewStringEditor);

            foreach(string FileName in FileNames)
            {
                try
                {
                    // Files that are not loadable assemblies throw here and are skipped by the
                    // empty catch, so native DLLs found by the recursive search never show up in
                    // the list.
                    CurrentVersion = Assembly.LoadFrom(FileName).GetName().Version;
                    // Shows only the file name, without its folder.
                    NewStringEditor = new BCStringEditor(Path.GetFileName(FileName), CurrentVersion.ToString());
                    NewStringEditor.ValueControl.ReadOnly = true;
                    EditorList.Add(NewStringEditor);
                }
                catch
                {
                    //do nothing then, just ignore this dll
                }
            }

            IBCEditor[] Editors = EditorList.ToArray();

            string BoxTitle = BCUserTextManager.UserTextManager.GetText(100007, "All Versions");

            BCDialog VersionBox = new BCDialog(Editors, BoxTitle, BCDialog.OK);

            VersionBox.ShowDialog();
            // The dialog is disposed right after it closes, since ShowDialog does not dispose a
            // modal form by itself.
            VersionBox.Dispose();

        }

        public void AddHelpMenuEntry(MenuItem NewMenuItem)
        {
            m_HelpMenu.MenuItems.Add(NewMenuItem);
        }
    }
}
