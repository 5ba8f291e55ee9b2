/*
 * A button at the standard width that, once SetUserTextID is called, takes its caption from a user
 * text manager and reloads it on every LanguageChanged event. The current Text is passed to
 * GetText as the second argument. The handler delegate is kept so it can be removed when a new ID
 * is set or the button is disposed.
 */
using System.Windows.Forms;

namespace BasicControls
{
    /// <summary>
    /// Button whose caption follows the user text manager, like BCLabel.
    /// </summary>
    public class BCButton : Button
    {
        BCUserTextManager.LanguageChangedHandler m_LanguageChangedHandler;
        BCUserTextManager m_UserTextManager;
        int m_UserTextID = -1;

        public BCButton()
        {
            Width = BCConstants.STANDARD_BUTTON_WIDTH;
        }

        public void SetUserTextID(BCUserTextManager UserTextManager, int UserTextID)
        {
            // Unhooking the earlier manager first means repeated calls leave only one
            // subscription, and an old manager no longer holds a reference to the button.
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
