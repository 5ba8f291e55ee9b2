/*
 * A menu item whose text follows a BCUserTextManager: SetUserTextID looks the text up by ID at
 * once, and again on every LanguageChanged event.
 */
using System.Windows.Forms;

namespace BasicControls
{
	public class BCMenuItem : MenuItem 
	{
		private BCUserTextManager.LanguageChangedHandler m_LanguageChangedHandler;
		private BCUserTextManager m_UserTextManager;
		/// <summary>
		/// Stays -1 until SetUserTextID assigns an ID.
		/// </summary>
		private int m_UserTextID = -1;

		public BCMenuItem(string Text) : base(Text)
		{
		}

		public void SetUserTextID(BCUserTextManager UserTextManager, int UserTextID) 
		{
			// Unhooks from the previous manager, so repeated calls leave only one subscription.
			if (m_LanguageChangedHandler != null && m_UserTextManager != null) 
			{
				m_UserTextManager.LanguageChanged -= m_LanguageChangedHandler;
			}

			m_UserTextManager = UserTextManager;
			m_UserTextID = UserTextID;
			
			// A null UserTextManager throws here, after the fields have already been overwritten.
			Text = m_UserTextManager.GetText(m_UserTextID, Text);

			m_LanguageChangedHandler = new BCUserTextManager.LanguageChangedHandler(UserTextManager_LanguageChanged);
			m_UserTextManager.LanguageChanged += m_LanguageChangedHandler;
		}

		private void UserTextManager_LanguageChanged(BCUserTextManager UserTextManager)
		{
			Text = m_UserTextManager.GetText(m_UserTextID, Text);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// Dispose unhooks too, so the manager no longer holds a reference to the disposed
			// item.
			if (m_LanguageChangedHandler != null && m_UserTextManager != null) 
			{
				m_UserTextManager.LanguageChanged -= m_LanguageChangedHandler;
			}
		}
	}
}
