using System.Windows.Forms;

namespace Transducer
{
	/// <summary>
	/// Root control of the plugin, holding one tab control that fills it and hosts all pages.
	/// </summary>
	internal class SSTMainControl : ControlFramework.CFPluginControl
	{
		// the tab control
		private BasicControls.BCTabControl	m_MainTabControl=null;

		/// <summary>
		/// Constructor inits the control
		/// </summary>
		public	SSTMainControl()
		{
			this.Dock=DockStyle.Fill;
			m_MainTabControl=new BasicControls.BCTabControl();
			m_MainTabControl.Dock=System.Windows.Forms.DockStyle.Fill;
			this.Controls.Add(m_MainTabControl);
		}

		/// <summary>
		/// Adds a new tab page and selects it
		/// </summary>
		/// <param name="NewTabPage"></param>
		public void AddTabPage(BasicControls.BCTabPage NewTabPage)
		{
			m_MainTabControl.Controls.Add(NewTabPage);
			m_MainTabControl.SelectedTab=NewTabPage;
		}

		/// <summary>
		/// Selects a new tab page
		/// </summary>
		/// <param name="TabPage"></param>
		public void SelectTabPage(BasicControls.BCTabPage TabPage)
		{
			m_MainTabControl.SelectedTab=TabPage;
		}

		/// <summary>
		/// cleanup
		/// </summary>
		public void Cleanup()
		{
			// Only pages that derive from SSTObjectPage are cleaned up. Any other tab page is
			// skipped.
			for(int i=0;i<m_MainTabControl.Controls.Count;i++)
			{
				Transducer.SSTObjectPage CurPage=m_MainTabControl.Controls[i] as Transducer.SSTObjectPage;
				if(CurPage!=null) CurPage.Cleanup();
			}
		}
	}
}
