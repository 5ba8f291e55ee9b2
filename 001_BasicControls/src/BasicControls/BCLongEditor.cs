/*
 * Pairs a label with a text box for editing a long. Each edit is parsed: a valid number is stored
 * in m_LongValue and raises ValueChanged, and other text is replaced by the last stored number.
 * The text is set before the TextChanged handler is attached, so construction raises no event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BasicControls
{
    public class BCLongEditor : Control, IBCEditor
    {
        public event ValueChangedHandler ValueChanged;

        private BCLabel       m_Description;
        private BCTextBox     m_Value;
        /// <summary>
        /// Last value that parsed; the handler writes it back after a rejected edit.
        /// </summary>
        long                  m_LongValue;

        public bool EditorEnabled
        {
            // Disabling makes the text box read-only rather than changing its Enabled state.
            get { return ! m_Value.ReadOnly; }
            set { m_Value.ReadOnly = ! value; }
        }

        public long Value
        {
            get
            {
                return Convert.ToInt64(m_Value.Text);
            }
            set
            {
                // Writing Text re-enters m_Value_TextChanged, so setting Value from code raises
                // ValueChanged when the text changes.
                m_LongValue = value;
                m_Value.Text = m_LongValue.ToString();
            }
        }

        public BCTextBox ValueControl
        {
            get { return m_Value; }
        }

        public BCLongEditor(string Description, long Value)
        {
            m_LongValue = Value;
            InitControl();
            m_Description.Text = Description;
        }

        public BCLongEditor(BCUserTextManager UserTextManager, int UserTextID, long Value)
        {
            m_LongValue = Value;
            InitControl();
            m_Description.SetUserTextID(UserTextManager, UserTextID);
        }

        private void InitControl()
        {
            Width = 300;
            Height = 30;

            m_Description = new BCLabel();
            m_Description.Location = new Point(0, 0);
      

            m_Value = new BCTextBox();
            m_Value.Location = new Point(150, 0);
            m_Value.Text = m_LongValue.ToString();


            m_Value.TextChanged += new EventHandler(m_Value_TextChanged);

            Controls.Add(m_Description);
            Controls.Add(m_Value);
        }
        /// <summary>
        /// An edit that does not parse, such as a value outside the long range, restores the last
        /// valid value. An empty box or a lone "-" is left standing while a new value is typed.
        /// </summary>
        void m_Value_TextChanged(object sender, EventArgs e)
        {
            long NewValue = m_LongValue;
            bool ok = false;
            try
            {
                NewValue = Convert.ToInt64(m_Value.Text);
                ok = true;
            }
            catch //do not allow intermediate mistakes while inserting a new value, so let this empty
            {
            }

            if (ok)
            {
                m_LongValue = NewValue;
                if (ValueChanged != null)
                {
                    ValueChanged(this);
                }
            }
            else if ((m_Value.Text != "") && (m_Value.Text != "-"))
            {
                // Writing the text back runs the handler again with valid text, which raises
                // ValueChanged with the old value. For example, with a last value of 7, typing
                // "7a" fails to parse and the box returns to "7".
                m_Value.Text = m_LongValue.ToString();
            }
        }
    }
}
