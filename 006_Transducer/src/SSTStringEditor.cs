/*
 * Puts a labelled string editor in a row with optional Read and Write buttons. The owner supplies
 * the data through two events: a Read click replaces the editor's text with what a GetStringValue
 * handler returns, and a Write click passes the editor's text to SetStringValue. With no handler
 * attached, a click changes nothing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Transducer;
using BasicControls;

namespace Transducer
{
    internal class SSTStringEditor : BCBasicUserControl
    {
        public delegate string GetStringValueHandler();
        public delegate void SetStringValueHandler(string Value);


        public event SetStringValueHandler SetStringValue;
        public event GetStringValueHandler GetStringValue;

        private BCStringEditor m_StringEditor;
        private BCButton m_ReadStringButton;
        private BCButton m_WriteStringButton;

        /// <summary>
        /// Shows both buttons.
        /// </summary>
        public SSTStringEditor(int UserTextID, string Value) : this(UserTextID, Value, true, true) {}

        public SSTStringEditor(int UserTextID, string Value, bool Read, bool Write) { Init(UserTextID, Value, Read, Write); }

        /// <summary>
        /// Buttons that are not requested are never created, so their fields stay null.
        /// </summary>
        private void Init(int UserTextID, string Value, bool Read, bool Write)
        {
            m_StringEditor = new BasicControls.BCStringEditor(SSTUserTextManager.UserText, UserTextID, Value);
            m_StringEditor.Location = new Point(0, 0);
            this.Controls.Add(m_StringEditor);

            if (Read)
            {
                m_ReadStringButton = new BCButton();
                m_ReadStringButton.SetUserTextID(SSTUserTextManager.UserText, (int)SSTUserTextManager.ID.READ);
                m_ReadStringButton.Location = new Point(300, 0);
                m_ReadStringButton.Click += new EventHandler(m_ReadStringButton_Click);
                this.Controls.Add(m_ReadStringButton);
            }

            if (Write)
            {
                m_WriteStringButton = new BCButton();
                m_WriteStringButton.SetUserTextID(SSTUserTextManager.UserText, (int)SSTUserTextManager.ID.WRITE);
                m_WriteStringButton.Location = new Point(390, 0);
                m_WriteStringButton.Click += new EventHandler(m_WriteStringButton_Click);
                this.Controls.Add(m_WriteStringButton);
            }

            this.Width = 600;
            this.Height = 30;
        }

        void m_WriteStringButton_Click(object sender, EventArgs e)
        {
            // The BCBusyBee is held while the handler runs and disposed when it returns, even if
            // the handler throws.
            using (new BCBusyBee())
            {
                if (SetStringValue != null)
                    SetStringValue(m_StringEditor.Value);
            }
        }

        void m_ReadStringButton_Click(object sender, EventArgs e)
        {
            using (new BCBusyBee())
            {
                // With several handlers attached, the value returned by the last one invoked is
                // used.
                if (GetStringValue != null)
                    m_StringEditor.Value = GetStringValue();
            }
        }


    }
}
