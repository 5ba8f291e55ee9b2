/*
 * Defines a label of standard width with a write-only tooltip and an optional user text ID. Once
 * an ID is set, the label takes its text from the user text manager and updates it whenever the
 * manager reports a language change. Dispose releases the tooltip and removes the language
 * subscription.
 */
using System.Windows.Forms;

namespace BasicControls
{
    public class BCLabel : Label
    {
        public string ToolTipText
        {
            set
            {
                m_ToolTip.SetToolTip(this, value);
            }
        }
        ToolTip m_ToolTip;
        BCUserTextManager.LanguageChangedHandler m_LanguageChangedHandler;
        BCUserTextManager m_UserTextManager;
        /// <summary>
        /// -1 until SetUserTextID assigns a real ID.
        /// </summary>
        int m_UserTextID = -1;
        public BCLabel()
        {
            Width = BCConstants.STANDARD_LABEL_WIDTH;
            m_ToolTip = new ToolTip();
        }
        /// <summary>
        /// Removes any subscription to a previous manager before subscribing to the new one, so the
        /// label holds at most one language handler. The current Text is passed as the second
        /// argument to GetText, in the same place where other callers pass a default string.
        /// </summary>
        public void SetUserTextID(BCUserTextManager UserTextManager, int UserTextID)
        {// could be called multiple times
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
        /// Unsubscribing matters because the manager's event would otherwise keep a reference to
        /// the disposed label and keep updating its text.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            m_ToolTip.Dispose();
            if ((m_LanguageChangedHandler != null) && (m_UserTextManager != null))
            {
                m_UserTextManager.LanguageChanged -= m_LanguageChangedHandler;
            }

        }
    }
}
