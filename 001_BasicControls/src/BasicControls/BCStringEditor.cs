/*
 * A fixed 300 by 30 control that puts a label at x 0 and a text box at x 150. Both constructors
 * share InitControl and differ only in how the label is filled: a plain caption or a localised
 * user text ID. Value reads and writes the text box directly, and EditorEnabled maps to its
 * ReadOnly flag. Every text change, whether typed or set in code, raises ValueChanged with the
 * editor as sender.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicControls
{
    /// <summary>
    /// Labelled text box for a string, laid out like BCIntegerEditor.
    /// </summary>
    public class BCStringEditor : Control, IBCEditor
    {
        public event ValueChangedHandler ValueChanged;

        private BCLabel       m_Description;
        private BCTextBox     m_Value;

        public bool EditorEnabled
        {
            // Only ReadOnly is toggled, so a disabled editor still shows its text normally and
            // lets it be selected and copied.
            get { return ! m_Value.ReadOnly; }
            set { m_Value.ReadOnly = ! value; }
        }

        public string Value
        {
            get { return m_Value.Text; }
            set { m_Value.Text = value; }
        }

        public BCTextBox ValueControl
        {
            get { return m_Value; }
        }

        public BCStringEditor(string Description, string Value)
        {
            // InitControl must run first, because it creates the label that the next line fills.
            InitControl(Value);
            m_Description.Text = Description;
        }

        public BCStringEditor(BCUserTextManager UserTextManager, int UserTextID, string Value)
        {
            InitControl(Value);
            m_Description.SetUserTextID(UserTextManager, UserTextID);
        }

        private void InitControl(string Value)
        {
            Width = 300;
            Height = 30;

            m_Description = new BCLabel();
            m_Description.Location = new Point(0, 0);

            m_Value = new BCTextBox();
            m_Value.Location = new Point(150, 0);
            m_Value.Text = Value;

            m_Value.TextChanged += new EventHandler(m_Value_TextChanged);

            Controls.Add(m_Description);
            Controls.Add(m_Value);

            m_Description.TabStop = false;
            // With TabStop off on the container and the label, the Tab key moves only to the text
            // box.
            this.TabStop = false;
        }

        void m_Value_TextChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this);
            }
        }
    }
}
