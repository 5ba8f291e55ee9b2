/*
 * Builds a dialog that starts at 800 by 500 pixels. A read-only, multi-line text box with both
 * scroll bars fills the client area. Below it sits a 40-pixel panel with one OK button, whose
 * caption comes from the user text manager with "OK" as the fallback. The button returns
 * DialogResult.OK and also answers the Enter key.
 */
using System;
using System.Windows.Forms;

namespace BasicControls
{
    /// <summary>
    /// Resizable message window for long texts such as a stack trace, with one OK button.
    /// </summary>
    public class BCBigMessageBox : Form
    {
        public BCBigMessageBox(string Text, string Caption)
        {
            this.Text = Caption;
            Width = 800;
            Height = 500;

            TextBox Message = new TextBox();
            Message.Multiline = true;
            Message.ReadOnly = true;
            Message.ScrollBars = ScrollBars.Both;
            // With word wrap off, long lines such as stack-trace frames stay whole and are reached
            // through the horizontal scroll bar.
            Message.WordWrap = false;
            Message.Dock = DockStyle.Fill;
            Message.Text = Text;

            Panel ButtonPanel = new Panel();
            ButtonPanel.Height = 40;
            ButtonPanel.Dock = DockStyle.Bottom;

            BCButton OKButton = new BCButton();
            OKButton.Text = BCUserTextManager.UserTextManager.GetText(BasicInterfaces.GlobalTextID.BTC_OK, "OK");
            OKButton.DialogResult = DialogResult.OK;
            OKButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // The button is placed 90 pixels in from the panel's current right edge, and the right
            // anchor keeps that gap as the docked panel widens with the form.
            OKButton.Location = new System.Drawing.Point(ButtonPanel.Width - 90, 10);
            ButtonPanel.Controls.Add(OKButton);
            AcceptButton = OKButton;

            // The text box is added before the panel because WinForms docks the later-added
            // control first: the bottom panel takes its strip and the fill text box gets the rest.
            Controls.Add(Message);
            Controls.Add(ButtonPanel);
        }
    }
}
