/*
 * Shows a description label beside a combo box that lists the values of an enum type. Each caption
 * comes from the value's CaptionAttribute or, failing that, from the global text manager by its
 * TextIDAttribute. Both constructors build the child controls through InitControl. The selection
 * is read and written as an Enum or as an int, and each later change of selection raises
 * ValueChanged. With the text manager constructor, a LanguageChanged event clears and rebuilds the
 * items from the stored enum type and restores the selected index, so the captions follow the
 * current language.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BasicControls
{
    public class BCEnumEditor : Control, IBCEditor
    {
        public event ValueChangedHandler ValueChanged;

        private BCLabel       m_Description;
        private BCComboBox    m_Value;
        /// <summary>
        /// Set only by the text manager constructor; the language-change rebuild needs it to list
        /// the same values again.
        /// </summary>
        private Type          m_EnumType;

        public bool EditorEnabled
        {
            get { return m_Value.Enabled; }
            set { m_Value.Enabled = value; }
        }

        public int EditorTabIndex
        {
            get { return m_Value.TabIndex; }
            set { m_Value.TabIndex = value; }
        }

        public Enum Value
        {
            get
            {
                ListElement SelectedItem = (ListElement)m_Value.SelectedItem;
                return SelectedItem.Value;
            }
            set
            {
                // Selects the first item whose value compares equal; with no match the selection
                // stays as it was. Enum.CompareTo throws for a value of a different enum type, so
                // the value must be of the editor's enum type.
                for (int i = 0; i < m_Value.Items.Count; i++)
                {
                    ListElement t = (ListElement)m_Value.Items[i];
                    if (t.Value.CompareTo(value) == 0)
                    {
                        m_Value.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        public int ValueAsInteger
        {
            get
            {
                ListElement SelectedItem = (ListElement)m_Value.SelectedItem;
                // The double cast unboxes the enum to int, which holds only for enums whose
                // underlying type is int; the setter relies on the same cast.
                return (int)(object)(SelectedItem.Value);
            }
            set
            {
                for (int i = 0; i < m_Value.Items.Count; i++)
                {
                    int j = (int)(object)(((ListElement)m_Value.Items[i]).Value);
                    if (j == value)
                    {
                        m_Value.SelectedIndex = i;
                        break;
                    }
                }
            }
        }


        public BCComboBox ValueControl
        {
            get { return m_Value; }
        }

        public string Description_Text
        {
            get { return m_Description.Text; }
        }

        /// <summary>
        /// Combo box item pairing an enum value with its caption; the combo box displays ToString,
        /// so the caption is what the user sees.
        /// </summary>
        class ListElement
        {
            private Enum         m_EnumValue;

            private BCUserTextManager                   m_UserTextManager;
            private int                                 m_UserTextID;
            public Enum Value
            {
                get { return m_EnumValue; }
            }
            public override string ToString()
            {
                return m_Caption;
            }

            private string m_Caption = "";
            public ListElement(string Caption, Enum EnumValue)
            {
                m_Caption = Caption;
                m_EnumValue = EnumValue;
            }

            public ListElement(BCUserTextManager UserTextManager, int UserTextID, Enum EnumValue)
            {
                m_UserTextManager = UserTextManager;
                m_UserTextID      = UserTextID;
                // GetText(int) already falls back to "---" for an unknown ID, so this null check
                // only matters for a null text stored in the table.
                m_Caption = m_UserTextManager.GetText(m_UserTextID);
                if (m_Caption == null)
                {
                    m_Caption = "---";
                }
                m_EnumValue = EnumValue;
                // Each element refreshes its own caption on a language change, apart from the
                // editor's rebuild of the item list.
                m_UserTextManager.LanguageChanged += new BCUserTextManager.LanguageChangedHandler(m_UserTextManager_LanguageChanged);
            }

            void m_UserTextManager_LanguageChanged(BCUserTextManager UserTextManager)
            {
                m_Caption = m_UserTextManager.GetText(m_UserTextID);
                if (m_Caption == null)
                {
                    m_Caption = "---";
                }
            }
        }


        public BCEnumEditor(string Description, Type EnumType, Enum SelectedValue)
        {
            InitControl(EnumType, SelectedValue);
            m_Description.Text = Description;
        }

        public BCEnumEditor(BCUserTextManager UserTextManager, int UserTextID, Type EnumType, Enum SelectedValue)
        {
            m_EnumType = EnumType;

            InitControl(EnumType, SelectedValue);
            m_Description.SetUserTextID(UserTextManager, UserTextID);

            UserTextManager.LanguageChanged += new BCUserTextManager.LanguageChangedHandler(UserTextManager_LanguageChanged);
        }

        void UserTextManager_LanguageChanged(BCUserTextManager UserTextManager)
        {
            // Items are rebuilt in Enum.GetValues order, the same order as before, so the saved
            // index selects the same value; e.g. index 2 before the change is the third enum value
            // after it.
            int SelectedIndex_Backup = m_Value.SelectedIndex;
            // The rebuild keeps the value, so it raises no ValueChanged.
            m_Value.SelectedValueChanged -= new EventHandler(m_Value_SelectedValueChanged);
            m_Value.Items.Clear();
            // The items are built as at construction time, with the global manager.
            AddListElements(m_EnumType);

            m_Value.SelectedIndex = SelectedIndex_Backup;
            m_Value.SelectedValueChanged += new EventHandler(m_Value_SelectedValueChanged);
        }

        private void InitControl(Type EnumType, Enum SelectedValue)
        {
            Width = 300;
            Height = 30;

            m_Description = new BCLabel();
            m_Description.Location = new Point(0, 0);
      
            m_Value = new BCComboBox();
            m_Value.Location = new Point(150, 0);

            AddListElements(EnumType);

            // The initial value is selected before the handler is attached in the next step, so
            // construction raises no ValueChanged.
            Value = SelectedValue;
            
        
            m_Value.SelectedValueChanged += new EventHandler(m_Value_SelectedValueChanged);

            Controls.Add(m_Description);
            Controls.Add(m_Value);

            m_Description.TabStop = false;
            this.TabStop = false;

        }

        private void AddListElements(Type EnumType)
        {
            Array Values = Enum.GetValues(EnumType);
            foreach (Enum value in Values)
            {
                // A CaptionAttribute gives a fixed caption. Without one, GetAttributeValue returns
                // null and the TextIDAttribute is used instead; a value with neither attribute
                // gets text ID 0, the int default.
                string Caption = value.GetAttributeValue<CaptionAttribute, string>(x => x.Caption);
                if (Caption != null)
                {
                    m_Value.Items.Add(new ListElement(Caption, value));
                }
                else
                {
                    int TextID = value.GetAttributeValue<TextIDAttribute, int>(x => x.TextID);
                    m_Value.Items.Add(new ListElement(BCUserTextManager.UserTextManager, TextID, value));
                }
            }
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
