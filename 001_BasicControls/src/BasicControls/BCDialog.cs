/*
 * Builds a modal dialog that shows caller-supplied controls in a scrolling fill panel above a
 * 40-pixel button bar. A bitmask chooses Cancel and OK, and extra buttons are laid out to their
 * left. The enum constructor chains through the extra-button constructor, and from there into the
 * int constructor, to add a Reset button that closes like Cancel. ShowDialog returns OK only when
 * CloseOK ran before closing. A static preference manager, when set, supplies the size by title at
 * construction and receives the size when the form closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using BasicInterfaces;

namespace BasicControls
{
    public class BCDialog : Form
    {
        /// <summary>
        /// Sizes are keyed by title. GetSize is read in the constructors, and SetSize is called
        /// from FormClosed with the form's Text at that moment.
        /// </summary>
        public interface IPreferenceManager
        {
            System.Drawing.Size GetSize(string Title);
            void SetSize(string Title, System.Drawing.Size OldSize);
        }        
        /// <summary>
        /// Bit flags for the Buttons argument, and they combine: 3 requests both Cancel and OK,
        /// while a value without either bit gives a bar with no standard buttons.
        /// </summary>
        public const int CANCEL = 0x1;
        public const int OK = 0x2;
        /// <summary>
        /// Button sets given by name.
        /// </summary>
        public enum DialogButtonTypes
        {
            /// <summary>
            /// OK and Cancel, and a Reset button that closes the dialog like Cancel.
            /// </summary>
            OK_Cancel_Reset = CANCEL | OK
        }
        /// <summary>
        /// Static, so one manager serves every dialog. It has to be assigned before a dialog is
        /// constructed to decide that dialog's starting size.
        /// </summary>
        public static BCDialog.IPreferenceManager PreferenceManager;
        private DialogResult m_Result = DialogResult.Cancel;
        /// <summary>
        /// Each editor is cast to Control, so every element must derive from Control. Editors share
        /// one container and are positioned by their index through BCConstants.GetLocation.
        /// </summary>
        public BCDialog(IBCEditor[] Editors, string Title, int Buttons)
        {
            Control TheControl = new Control();
            for (int x = 0; x < Editors.Length; x++)
            {
                Control CurrentControl = (Control)Editors[x];
                CurrentControl.Location = BCConstants.GetLocation(0, x);
                TheControl.Controls.Add(CurrentControl);
            }
            TheControl.Dock = DockStyle.Fill;
            m_MainPanel = new Panel();
            m_MainPanel.Dock = DockStyle.Fill;
            m_MainPanel.Controls.Add(TheControl);
            m_MainPanel.AutoScroll = true;
            m_ButtonPanel = new Panel();
            m_ButtonPanel.Height = 40;
            m_ButtonPanel.Dock = DockStyle.Bottom;
            // Hooked before AddButtons, so every width change of the docked bar repositions the
            // buttons against the new right edge.
            m_ButtonPanel.Resize += new EventHandler(m_ButtonPanel_Resize);
            AddButtons(Buttons);
            SetDefaultIcon();
            Controls.Add(m_MainPanel);
            Controls.Add(m_ButtonPanel);
            Text = Title;
            if (PreferenceManager != null)
            {
                Size = PreferenceManager.GetSize(Title);
            }
            else
            {
                Width = BCConstants.STANDARD_DIALOG_WIDTH;
                Height = BCConstants.STANDARD_DIALOG_HEIGHT;
            }
            FormClosed += new FormClosedEventHandler(BCDialog_FormClosed);
        }

        public BCDialog(Control TheControl, string Title, int Buttons)
        {
            TheControl.Dock = DockStyle.Fill;
            m_MainPanel = new Panel();
            m_MainPanel.Dock = DockStyle.Fill;
            m_MainPanel.Controls.Add(TheControl);
            m_MainPanel.AutoScroll = true;
            m_ButtonPanel = new Panel();
            m_ButtonPanel.Height = 40;
            m_ButtonPanel.Dock = DockStyle.Bottom;
            m_ButtonPanel.Resize += new EventHandler(m_ButtonPanel_Resize);
            AddButtons(Buttons);
            SetDefaultIcon();
            Controls.Add(m_MainPanel);
            Controls.Add(m_ButtonPanel);
            Text = Title;
            if (PreferenceManager != null)
            {
                Size = PreferenceManager.GetSize(Title);
            }
            else
            {
                Width = BCConstants.STANDARD_DIALOG_WIDTH;
                Height = BCConstants.STANDARD_DIALOG_HEIGHT;
            }
            FormClosed += new FormClosedEventHandler(BCDialog_FormClosed);
        }
        /// <summary>
        /// OK_Cancel_Reset is 3, so Cancel and OK are both created. The single extra button becomes
        /// Reset and uses the Cancel handler, which leaves the result at Cancel.
        /// </summary>
        public BCDialog(Control TheControl, string Title, DialogButtonTypes Buttons)
            : this(TheControl, Title, (int)Buttons, new BCButton[] { new BCButton() })
        {
            m_AdditionalButtons[0].Text = "Reset";
            m_AdditionalButtons[0].Click += new EventHandler(m_CancelButton_Click);
        }
        private Panel m_MainPanel;
        private Control m_ButtonPanel;
        /// <summary>
        /// Runs after the int constructor, so Cancel and OK already exist. The layout is run by
        /// hand here because the extra buttons were not present when the bar was sized.
        /// </summary>
        public BCDialog(Control TheControl, string Title, int Buttons, BCButton[] AdditionalButtons)
            : this(TheControl, Title, Buttons)
        {
            m_AdditionalButtons = AdditionalButtons;
            for (int x = 0; x < m_AdditionalButtons.Length; x++)
            {

                m_ButtonPanel.Controls.Add(m_AdditionalButtons[x]);
            }
            m_ButtonPanel_Resize(null, null);
        }
        /// <summary>
        /// Saved under the current Text. This matches the key used at construction only while the
        /// title is unchanged.
        /// </summary>
        void BCDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (PreferenceManager != null)
            {
                PreferenceManager.SetSize(Text,Size);
            }
        }
        /// <summary>
        /// Copies the icon of the first entry in Application.OpenForms. With no open form, the
        /// default form icon stays.
        /// </summary>
        void SetDefaultIcon()
        {
            if (Application.OpenForms.Count > 0)
            {
                Form ApplicationForm = Application.OpenForms[0];
                if (ApplicationForm != null)
                {
                    Icon = ApplicationForm.Icon;
                }
            }
        }
        /// <summary>
        /// Hides Form.ShowDialog instead of overriding it, so only calls through a BCDialog
        /// reference reach it. The result is reset each time, and only CloseOK sets OK, so
        /// title-bar close, Cancel and Reset all return Cancel.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            m_Result = DialogResult.Cancel;
            base.ShowDialog();
            return m_Result;
        }
	/// <summary>
	/// Places buttons from right to left in 90-pixel slots at y = 10: Cancel, then OK, then the
	/// extra buttons in array order. For a 400-pixel bar with all three: Cancel at 310, OK at 220,
	/// Reset at 130. A button that was not created takes no slot.
	/// </summary>
	void m_ButtonPanel_Resize(object sender, EventArgs e)
	{
		int width = m_ButtonPanel.Width;
	   	int SlotWidth = 90;
		if(m_CancelButton != null)
	    	{
	    		m_CancelButton.Location = new Point(width - SlotWidth, 10);
			width -= SlotWidth;
	    	}
		if (m_OKButton != null)
	    	{
	    		m_OKButton.Location = new Point(width - SlotWidth, 10);
			width -= SlotWidth;		
	    	}
		if(m_AdditionalButtons != null)
		    {
			    for (int x = 0; x < m_AdditionalButtons.Length; x++)
			    {
				    m_AdditionalButtons[x].Location = new Point(width - SlotWidth, 10);
				    width -= SlotWidth;
			    }
		    }
	}
        private BCButton m_CancelButton;
        private BCButton m_OKButton;
        private Button[] m_AdditionalButtons;
        /// <summary>
        /// Button captions come from the user text manager, with an English string passed as the
        /// second argument.
        /// </summary>
        private void AddButtons(int Buttons)
        {
            if ((Buttons & CANCEL) == CANCEL)
            {
                m_CancelButton = new BCButton();

                m_CancelButton.Text = BCUserTextManager.UserTextManager.GetText(GlobalTextID.BTC_Cancel,"Cancel");
                m_ButtonPanel.Controls.Add(m_CancelButton);
                m_CancelButton.Click += new EventHandler(m_CancelButton_Click);
            }
            if ((Buttons & OK) == OK)
            {
                m_OKButton = new BCButton();
                m_OKButton.Text = BCUserTextManager.UserTextManager.GetText(GlobalTextID.BTC_OK,"OK");
                m_ButtonPanel.Controls.Add(m_OKButton);
                m_OKButton.Click += new EventHandler(m_OKButton_Click);
            }
        }

        void m_CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        void m_OKButton_Click(object sender, EventArgs e)
        {
            CloseOK();
        }
        /// <summary>
        /// Sets the OK result before closing. Code other than the OK button can call it to accept
        /// the dialog the same way.
        /// </summary>
        public void CloseOK() {
            m_Result = DialogResult.OK;
            Close();
        }
    }
}
