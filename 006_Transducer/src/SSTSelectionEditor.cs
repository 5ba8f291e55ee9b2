/*
 * Combines one BCSelectionEditor with optional read and write buttons so a selection can be loaded
 * from, or sent to, whatever subscribes to this control's events. Read calls the GetSelectionIndex
 * subscriber and shows the returned index; Write passes the editor's selected index to the
 * SetSelectionIndex subscriber. Both run inside a BCBusyBee using block, and without subscribers
 * the buttons do nothing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using BasicControls;
using BasicData;

namespace Transducer
{
    internal class SSTSelectionEditor : BCBasicUserControl
    {
        public delegate void SetSelectionIndexHandler(int SelectionIndex);
        /// <summary>
        /// Returns the index to show; with several subscribers, C# delegate invocation returns the
        /// last one's value.
        /// </summary>
        public delegate int GetSelectionIndexHandler();

        public event SetSelectionIndexHandler SetSelectionIndex;
        public event GetSelectionIndexHandler GetSelectionIndex;

        // Controls for the user interface
        BCSelectionEditor m_SelectionEditor;
        BCButton m_ReadSelectionButton;
        BCButton m_WriteSelectionButton;

        //--------------------------------------------------------------------------------

        #region Public

        public SSTSelectionEditor(
            int UserTextID,
            string[] Values)
            : this(UserTextID, Values, true, true)
        {
        }

        /// <summary>
        /// The two-argument constructor forwards here with both buttons enabled.
        /// </summary>
        public SSTSelectionEditor(
            int UserTextID,
            string[] Values,
            bool Read, bool Write)
        {
            Init(UserTextID, Values, Read, Write);
        }

        #endregion

        #region Private

        /// <summary>
        /// Perform the control initialization
        /// </summary>
        private void Init(int UserTextID, string[] Values, bool Read, bool Write)
        {
            // Selection editor
            m_SelectionEditor = new BCSelectionEditor(SSTUserTextManager.UserText, UserTextID, Values, 0);
            // The editor starts with index 0 and sits at the left; the buttons at x 300 and 390
            // assume it fits in the first 300 pixels.
            m_SelectionEditor.Location = new Point(0, 0);
            this.Controls.Add(m_SelectionEditor);

            // Read button
            if (Read == true)
            {
                m_ReadSelectionButton = new BCButton();
                // Button captions come from fixed user text IDs, so they follow the shared text
                // manager's language.
                m_ReadSelectionButton.SetUserTextID(
                    SSTUserTextManager.UserText, 49);
                m_ReadSelectionButton.Location = new Point(300, 0);
                m_ReadSelectionButton.Click += new EventHandler(m_ReadSelectionButton_Click);
                this.Controls.Add(m_ReadSelectionButton);
            }

            // Write button
            if (Write == true)
            {
                m_WriteSelectionButton = new BCButton();
                m_WriteSelectionButton.SetUserTextID(
                    SSTUserTextManager.UserText, 50);
                m_WriteSelectionButton.Location = new Point(390, 0);
                m_WriteSelectionButton.Click += new EventHandler(m_WriteSelectionButton_Click);
                this.Controls.Add(m_WriteSelectionButton);
            }

            this.Width = 600;
            this.Height = 30;
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Sends whatever is selected when the button is pressed; the value is not checked here
        /// before reaching the subscriber.
        /// </summary>
        void m_WriteSelectionButton_Click(object sender, EventArgs e)
        {
            // The BCBusyBee is disposed when the block ends, even if the subscriber throws.
            using (new BCBusyBee())
            {
                if (SetSelectionIndex != null)
                    SetSelectionIndex(m_SelectionEditor.ValueControl.SelectedIndex);
            }
        }

        void m_ReadSelectionButton_Click(object sender, EventArgs e)
        {
            using (new BCBusyBee())
            {
                if (GetSelectionIndex != null)
                {
                    int Index = GetSelectionIndex();

                    // An index from the handler that the list cannot hold clears the selection, so
                    // no earlier value is shown as read.
                    try
                    {
                        m_SelectionEditor.ValueControl.SelectedIndex = Index;
                    }
                    catch
                    {
                        m_SelectionEditor.ValueControl.SelectedIndex = -1;
                    }
                }
            }
        }

        #endregion
    }
}
