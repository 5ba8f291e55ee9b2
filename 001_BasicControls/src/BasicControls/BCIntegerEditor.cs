/*
 * Pairs a label with a text box for editing an int. Every edit is parsed: a number that parses is
 * stored in m_IntegerValue and raises ValueChanged, and other text is replaced by the last stored
 * number. The text is set before the TextChanged handler is attached, so construction raises no
 * event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BasicControls
{
    public class BCIntegerEditor : Control, IBCEditor
    {
        public event ValueChangedHandler ValueChanged;

        private BCLabel       m_Description;
        private BCTextBox     m_Value;
        /// <summary>
        /// Last text that parsed; the handler writes it back after a rejected edit.
        /// </summary>
        int                   m_IntegerValue;

        public bool EditorEnabled
        {
            // Disabling sets the text box read-only rather than changing its Enabled state.
            get { return ! m_Value.ReadOnly; }
            set { m_Value.ReadOnly = ! value; }
        }

        public int Value
        {
            get
            {
                return Convert.ToInt32(m_Value.Text);
            }
            set
            {
                // Writing Text re-enters m_Value_TextChanged, so setting Value from code also
                // raises ValueChanged when the text changes.
                m_IntegerValue = value;
                m_Value.Text = m_IntegerValue.ToString();
            }
        }

        public BCTextBox ValueControl
        {
            get { return m_Value; }
        }

        public int EditorTabIndex
        {
            get { return m_Value.TabIndex; }
            set { m_Value.TabIndex = value; }
        }

        public BCIntegerEditor(string Description, int Value)
        {
            m_IntegerValue = Value;
            InitControl();
            m_Description.Text = Description;
        }

        public BCIntegerEditor(BCUserTextManager UserTextManager, int UserTextID, int Value)
        {
            m_IntegerValue = Value;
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
            m_Value.Text = m_IntegerValue.ToString();


            m_Value.TextChanged += new EventHandler(m_Value_TextChanged);

            Controls.Add(m_Description);
            Controls.Add(m_Value);

            m_Description.TabStop = false;
            this.TabStop = false;
        }
        /// <summary>
        /// The empty string or a lone "-" also fail to parse. They are left standing, so a number
        /// can be retyped from an empty box or begun with a minus sign.
        /// </summary>
        void m_Value_TextChanged(object sender, EventArgs e)
        {
            int NewValue = m_IntegerValue;
            bool ok = false;
            try
            {
                NewValue = Convert.ToInt32(m_Value.Text);
                ok = true;
            }
            catch //do not allow intermediate mistakes while inserting a new value, so let this empty
            {
            }

            if (ok)
            {
                m_IntegerValue = NewValue;
                if (ValueChanged != null)
                {
                    ValueChanged(this);
                }
            }
            else if ((m_Value.Text != "") && (m_Value.Text != "-"))
            {
                // Restoring the text runs this handler again with valid text, which parses and
                // raises ValueChanged with the old value. For example, with a last value of 42,
                // typing "3000000000" overflows int and the box returns to "42".
                m_Value.Text = m_IntegerValue.ToString();
            }
        }


      
    }
}
