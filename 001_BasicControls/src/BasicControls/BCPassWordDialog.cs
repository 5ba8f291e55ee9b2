/*
 * Modal dialog that asks for a user name and a password and checks them against the domain with
 * System.DirectoryServices.AccountManagement. A valid pair stores the user in AuthenticatedUser
 * and closes the form with OK. A wrong pair shows a message and leaves the dialog open, and Cancel
 * closes it with Cancel. The hiding ShowDialog returns the result these handlers record rather
 * than the form's own DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.DirectoryServices.AccountManagement;

namespace BasicControls
{
    public class BCPassWordDialog : Form
    {
        private ComboBox m_UserBox;
        private TextBox m_PWBox;
        private BCButton m_PWOKButton;
        /// <summary>
        /// Stays at its default, DialogResult.None, when the form is closed by any way other than
        /// the two buttons, so ShowDialog then returns None.
        /// </summary>
        private DialogResult m_Result;
        private List<string> m_UserList;
        /// <summary>
        /// Empty until a validation succeeds.
        /// </summary>
        private string m_AuthenticatedUser = "";

        public BCPassWordDialog(List<string> UserSelection)
        {
            m_UserList = UserSelection;
            InitControl();
        }

        public string AuthenticatedUser
        {
            get { return m_AuthenticatedUser; }
        }

        void InitControl()
        {
            Panel MainPanel = new Panel();
            MainPanel.Width =280;
            MainPanel.Height = 100;

            int row = 0;

            Label UserLabel = new Label();
            UserLabel.Text = "User:";
            UserLabel.Location = BCConstants.GetLocation(0, row);
            MainPanel.Controls.Add(UserLabel);

            m_UserBox = new ComboBox();
            // With preset users the box becomes a drop-down list, so a name can only be picked
            // from the list; with an empty list it stays editable so any name can be typed.
            if (m_UserList.Count > 0)
            {
                foreach (string User in m_UserList)
                {
                    m_UserBox.Items.Add(User);
                }
                m_UserBox.DropDownStyle = ComboBoxStyle.DropDownList;
            }
            m_UserBox.Location = BCConstants.GetLocation(4, row);
            MainPanel.Controls.Add(m_UserBox);
            row += 1;


            Label PWLabel = new Label();
            PWLabel.Text = "Password:";
            PWLabel.Location = BCConstants.GetLocation(0, row);
            MainPanel.Controls.Add(PWLabel);

            m_PWBox = new TextBox();
            m_PWBox.Location = BCConstants.GetLocation(4, row);
            m_PWBox.Width = m_UserBox.Width;
            m_PWBox.UseSystemPasswordChar = true;
            // Pressing Enter in the password box acts as a click on OK.
            m_PWBox.KeyPress += new KeyPressEventHandler(Check4Enter);
            MainPanel.Controls.Add(m_PWBox);
            row += 1;


            m_PWOKButton = new BCButton();
            m_PWOKButton.Text = BCUserTextManager.UserTextManager.GetText(BasicInterfaces.GlobalTextID.OK, "OK");
            m_PWOKButton.Location = BCConstants.GetLocation(3, row);
            m_PWOKButton.Click += new EventHandler(PWOKButton_Click);
            MainPanel.Controls.Add(m_PWOKButton);

            BCButton PWCancelButton = new BCButton();
            PWCancelButton.Text = BCUserTextManager.UserTextManager.GetText(BasicInterfaces.GlobalTextID.Cancel, "Cancel");
            PWCancelButton.Location = BCConstants.GetLocation(6, row);
            PWCancelButton.Click += new EventHandler(PWCancelButton_Click);
            MainPanel.Controls.Add(PWCancelButton);

            this.Text = "Authentication required";
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Controls.Add(MainPanel);
            this.TopMost = true;

        }

        void PWOKButton_Click(object sender, EventArgs e)
        {
            // The context is opened for a single check and disposed right after it.
            PrincipalContext Context = new PrincipalContext(ContextType.Domain);
            bool valid = Context.ValidateCredentials(m_UserBox.Text, m_PWBox.Text);
            Context.Dispose();
            if (valid)
            {
                m_Result = DialogResult.OK;
                m_AuthenticatedUser = m_UserBox.Text;
                Close();
            }
            else
            {
                MessageBox.Show("The user name or password is incorrect", "Error");
            }
        }

        void PWCancelButton_Click(object sender, EventArgs e)
        {
            m_Result = DialogResult.Cancel;
            Close();
        }

        void Check4Enter(object sender, KeyPressEventArgs e)
        {
            // Keys.Enter converts to the carriage-return character that KeyPress reports for the
            // Enter key.
            if (e.KeyChar == Convert.ToChar(Keys.Enter))
            {
                m_PWOKButton.PerformClick();
            }
        }

        public new DialogResult ShowDialog()
        {
            // base.ShowDialog blocks until Close runs; m_Result is then returned in place of the
            // base result.
            base.ShowDialog();
            return m_Result;
        }
    }
}
