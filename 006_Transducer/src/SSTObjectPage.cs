using System;
using System.Windows.Forms;

using BasicData;
using BasicControls;
using ErrorCollector;

namespace Transducer
{
	/// <summary>
	/// Summary description for SSTObjectPage.
	/// </summary>
	public abstract class SSTObjectPage : BasicControls.BCTabPage
	{
		// error collector
		protected IECCollector m_ErrorCollector=null;

		/// <summary>
		/// Derived pages must call this so m_ErrorCollector is set.
		/// </summary>
		protected SSTObjectPage(IECCollector ErrorCollector)
		{
			m_ErrorCollector=ErrorCollector;
		}

		/// <summary>
		/// Initialize
		/// </summary>
		protected void Init()
		{
			// close
			MenuItem ClosePage=new MenuItem("Schließen");
			// The menu item is built and wired up but never attached to any menu here.
			ClosePage.Click+=new EventHandler(this.ClosePage_Click);
		}

		/// <summary>
		/// Doesn't really work!
		/// </summary>
		private void ClosePage_Click(object sender, EventArgs e)
		{
		}

		public virtual void Cleanup()
		{
		}
	}
}
