/*
 * Adds two entries to the application's help menu: one opens the manual and one shows the program
 * version. Each entry takes its caption from the user-text manager by text ID. The constructor
 * registers both entries at once through the system's control interface.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

using BasicControls;

namespace Transducer
{
	class SSTHelpMenu
	{
		public SSTHelpMenu()
		{
			Init();
		}

		private void Init()
		{

			//Help
			//------------------------
			BCMenuItem Manual = new BCMenuItem("Manual");
			Manual.SetUserTextID(SSTUserTextManager.UserText, (int)SSTUserTextManager.ID.MANUAL);
			Manual.Click += new EventHandler(Manual_Click);
			SSTSystem.TheSystem.ControlInterface.AddHelpMenuEntry(Manual);

			//About
			//------------------------

			BCMenuItem About = new BCMenuItem("About");
			About.SetUserTextID(SSTUserTextManager.UserText, (int)SSTUserTextManager.ID.VERSION);
			About.Click += new EventHandler(About_Click);
			SSTSystem.TheSystem.ControlInterface.AddHelpMenuEntry(About);

		}

		private void About_Click(object sender, EventArgs e)
		{
			MessageBox.Show(String.Format("{0}: {1}", SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.VERSION), SSTSystem.PROGRAMVERSION), SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.VERSION));
		}

		/// <summary>
		/// Looks first for the manual under the localized file name in the plugin base directory,
		/// then for Manual.pdf there, and opens the first file found with the shell's default
		/// handler. If neither file exists, the error message names the localized path, not the
		/// default one.
		/// </summary>
		void Manual_Click(object sender, EventArgs e)
		{
			string DefaultPath = SSTSystem.TheSystem.PluginInterface.BaseDirectory + "\\Manual.pdf";
			string HelpFile = SSTSystem.TheSystem.PluginInterface.BaseDirectory + "\\" + SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.FILENAME_MANUAL);

			if (System.IO.File.Exists(HelpFile))
			{
				Process.Start(new ProcessStartInfo() { FileName = HelpFile });
			}
			else if (System.IO.File.Exists(DefaultPath))
			{
				Process.Start(new ProcessStartInfo() { FileName = DefaultPath });
			}
			else
			{
				MessageBox.Show(String.Format("{0} ({1})", SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.MANUALFILEMISSING), HelpFile), ((BCUserTextManager)SSTUserTextManager.UserText).GetText(BasicInterfaces.GlobalTextID.GLOBAL_ERROR));
			}
		}
	}
}
