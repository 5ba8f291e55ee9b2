using System.Windows.Forms;

namespace BasicControls
{
    /// <summary>
    /// Tab page with a localised caption and its own context menu, shown when its tab header is
    /// right-clicked.
    /// </summary>
    public class BCTabPage : TabPage
    {
        BCUserTextManager.LanguageChangedHandler m_LanguageChangedHandler;
        BCUserTextManager m_UserTextManager;
        int m_UserTextID = -1;

        public BCTabPage()
        {
        }

        public void SetUserTextID(BCUserTextManager UserTextManager, int UserTextID)
        {
            if ((m_LanguageChangedHandler != null) && (m_UserTextManager != null))
            {
                m_UserTextManager.LanguageChanged -= m_LanguageChangedHandler;
            }
            m_UserTextManager = UserTextManager;
            m_UserTextID = UserTextID;
            Text = m_UserTextManager.GetText(m_UserTextID, Text);
            m_LanguageChangedHandler = new BCUserTextManager.LanguageChangedHandler(UserTextManager_LanguageChanged);
            m_UserTextManager.LanguageChanged += m_LanguageChangedHandler;
        }

        void UserTextManager_LanguageChanged(BCUserTextManager UserTextManager)
        {
            Text = m_UserTextManager.GetText(m_UserTextID, Text);
        }

        /// <summary>
        /// Shows the page's ContextMenu, if it has one, at the clicked point of the tab control.
        /// </summary>
        public void showContextMenu(MouseEventArgs e)
        {
            if (ContextMenu != null && Parent != null)
            {
                ContextMenu.Show(Parent, e.Location);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if ((m_LanguageChangedHandler != null) && (m_UserTextManager != null))
            {
                m_UserTextManager.LanguageChanged -= m_LanguageChangedHandler;
            }
        }
    }
}
