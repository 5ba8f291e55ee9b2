/*
 * Pairs a label with a combo box for choosing one string from a fixed array, and reports each
 * change of selection through ValueChanged. Value and SelectedIndex read the combo box directly,
 * so the editor keeps no copy of the selection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BasicControls
{
    public class BCSelectionEditor : Control, IBCEditor
    {
        public event ValueChangedHandler ValueChanged;

        private BCLabel       m_Description;
        private BCComboBox    m_Value;


        public bool EditorEnabled
        {
            get { return m_Value.Enabled; }
            set { m_Value.Enabled = value; }
        }

        public string Value
        {
            get
            {
                // Null when nothing is selected.
                return (string)m_Value.SelectedItem;
            }
        }


        public BCComboBox ValueControl
        {
            get { return m_Value; }
        }

        public int SelectedIndex
        {
            get { return m_Value.SelectedIndex; }
        }

        public BCSelectionEditor(string Description, string[] Values, int SelectedIndex)
        {
            InitControl(Values, SelectedIndex);
            m_Description.Text = Description;
        }

        public BCSelectionEditor(BCUserTextManager UserTextManager, int UserTextID, string[] Values, int SelectedIndex)
        {
            InitControl(Values, SelectedIndex);
            m_Description.SetUserTextID(UserTextManager, UserTextID);
        }

        private void InitControl(string[] Values, int SelectedIndex)
        {
            Width = 300;
            Height = 30;

            m_Description = new BCLabel();
            m_Description.Location = new Point(0, 0);
      
            m_Value = new BCComboBox();
            m_Value.Location = new Point(150, 0);

            for (int i = 0; i < Values.Length; i++)
            {
                m_Value.Items.Add(Values[i]);
            }

            // Only the upper bound is checked: an index at or beyond the array length, e.g. 3 for
            // three values, leaves nothing selected.
            if (SelectedIndex < Values.Length)
            {
                m_Value.SelectedIndex = SelectedIndex;
            }
        
            // Attached after the initial selection, so construction raises no ValueChanged.
            m_Value.SelectedValueChanged += new EventHandler(m_Value_SelectedValueChanged);

            Controls.Add(m_Description);
            Controls.Add(m_Value);
        }
        void m_Value_SelectedValueChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this);
            }
        }
    }
}
