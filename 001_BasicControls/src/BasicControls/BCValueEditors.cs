/*
 * Provides labelled value editors built on one shared layout. Each constructor creates its value
 * control, sets the initial value and hooks the change event before BCEditorLayout.Arrange adds a
 * localised label. Because the value is set before the handler is attached, construction raises no
 * ValueChanged. The float, bool, IP and MAC editors pass every change on as ValueChanged with the
 * editor as sender. BCFileSelector stands apart: it has its own label, a read-only path box, a
 * browse button and a parameterless ValueChanged.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace BasicControls
{
    /// <summary>
    /// The layout the editors share: 300 by 30, the localised label at x 0 and the value control
    /// at x 150.
    /// </summary>
    internal static class BCEditorLayout
    {
        /// <summary>
        /// Only sizes the editor and positions the value control; the caller must create and
        /// configure Value, including its width, beforehand.
        /// </summary>
        public static void Arrange(Control Editor, BCUserTextManager UserTextManager, int UserTextID, Control Value)
        {
            Editor.Width = 300;
            Editor.Height = 30;

            BCLabel Description = new BCLabel();
            Description.Location = new Point(0, 0);
            // SetUserTextID also subscribes the label to language changes, so the caption follows
            // the current language as BCButton's does.
            Description.SetUserTextID(UserTextManager, UserTextID);
            Description.TabStop = false;

            Value.Location = new Point(150, 0);

            Editor.Controls.Add(Description);
            Editor.Controls.Add(Value);
            // With TabStop off on the container and the label, the value control is the only tab
            // target in the editor.
            Editor.TabStop = false;
        }
    }

    /// <summary>
    /// Labelled text box for a double, laid out like BCIntegerEditor.
    /// </summary>
    public class BCFloatEditor : Control, IBCEditor
    {
        public event ValueChangedHandler ValueChanged;

        private BCTextBox     m_Value;

        public bool EditorEnabled
        {
            get { return ! m_Value.ReadOnly; }
            set { m_Value.ReadOnly = ! value; }
        }

        public double Value
        {
            // double.ToString uses the current culture, so 1.5 is shown as "1,5" under a culture
            // that uses a decimal comma.
            set { m_Value.Text = value.ToString(); }
        }

        public BCTextBox ValueControl
        {
            get { return m_Value; }
        }

        public BCFloatEditor(BCUserTextManager UserTextManager, int UserTextID, double Value)
        {
            m_Value = new BCTextBox();
            m_Value.Text = Value.ToString();
            m_Value.TextChanged += new EventHandler(m_Value_TextChanged);
            BCEditorLayout.Arrange(this, UserTextManager, UserTextID, m_Value);
        }

        void m_Value_TextChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this);
            }
        }
    }

    /// <summary>
    /// Labelled check box.
    /// </summary>
    public class BCBoolEditor : Control, IBCEditor
    {
        public event ValueChangedHandler ValueChanged;

        private CheckBox      m_Value;

        public bool EditorEnabled
        {
            // A check box has no read-only mode, so disabling the editor greys out the whole check
            // box.
            get { return m_Value.Enabled; }
            set { m_Value.Enabled = value; }
        }

        public bool Value
        {
            get { return m_Value.Checked; }
            set { m_Value.Checked = value; }
        }

        public BCBoolEditor(BCUserTextManager UserTextManager, int UserTextID, bool Value)
        {
            m_Value = new CheckBox();
            m_Value.Checked = Value;
            m_Value.CheckedChanged += new EventHandler(m_Value_CheckedChanged);
            BCEditorLayout.Arrange(this, UserTextManager, UserTextID, m_Value);
        }

        void m_Value_CheckedChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this);
            }
        }
    }

    /// <summary>
    /// Labelled IPv4 address editor on an IPAddressControl; a text that is no address reads as
    /// 0.0.0.0.
    /// </summary>
    public class BCIPAddressEditor : Control, IBCEditor
    {
        public event ValueChangedHandler ValueChanged;

        private IPAddressControlLib.IPAddressControl    m_Value;

        public bool EditorEnabled
        {
            get { return m_Value.Enabled; }
            set { m_Value.Enabled = value; }
        }

        public IPAddress Value
        {
            get
            {
                IPAddress Address;
                if (IPAddress.TryParse(m_Value.Text, out Address))
                {
                    return Address;
                }
                return new IPAddress(0);
            }
            set { m_Value.Text = value.ToString(); }
        }

        public BCIPAddressEditor(BCUserTextManager UserTextManager, int UserTextID, IPAddress Value)
        {
            m_Value = new IPAddressControlLib.IPAddressControl();
            // The address control gets the standard text box width, so its value column lines up
            // with the text-based editors.
            m_Value.Width = BCConstants.STANDARD_TEXTBOX_WIDTH;
            m_Value.Text = Value.ToString();
            m_Value.TextChanged += new EventHandler(m_Value_TextChanged);
            BCEditorLayout.Arrange(this, UserTextManager, UserTextID, m_Value);
        }

        void m_Value_TextChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this);
            }
        }
    }

    /// <summary>
    /// Labelled display of a MAC address.
    /// </summary>
    public class BCMACAdressEditor : Control, IBCEditor
    {
        public event ValueChangedHandler ValueChanged;

        private BCTextBox     m_Value;

        public bool EditorEnabled
        {
            get { return ! m_Value.ReadOnly; }
            set { m_Value.ReadOnly = ! value; }
        }

        public string Value
        {
            set { m_Value.Text = value; }
        }

        public BCMACAdressEditor(BCUserTextManager UserTextManager, int UserTextID, string Value)
        {
            m_Value = new BCTextBox();
            m_Value.Text = Value;
            m_Value.TextChanged += new EventHandler(m_Value_TextChanged);
            BCEditorLayout.Arrange(this, UserTextManager, UserTextID, m_Value);
        }

        void m_Value_TextChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this);
            }
        }
    }

    /// <summary>
    /// Label, path box and a "..." button that opens a file dialog in Directory; the chosen file's
    /// folder becomes the new Directory.
    /// </summary>
    public class BCFileSelector : Control
    {
        public delegate void FileSelectorChanged();
        public event FileSelectorChanged ValueChanged;

        private BCLabel       m_Description;
        private BCTextBox     m_Path;
        private Button        m_Browse;
        private string        m_Filter;
        private string        m_Directory;

        public string Filter
        {
            get { return m_Filter; }
            set { m_Filter = value; }
        }

        public string Directory
        {
            get { return m_Directory; }
            set { m_Directory = value; }
        }

        public string FilePath
        {
            get { return m_Path.Text; }
        }

        public BCFileSelector(string Description)
        {
            // A width of 400 rather than 300 leaves room for the 30-pixel browse button at x 300,
            // to the right of the path box at x 150.
            Width = 400;
            Height = 30;

            m_Description = new BCLabel();
            m_Description.Location = new Point(0, 0);
            m_Description.Text = Description;

            m_Path = new BCTextBox();
            m_Path.Location = new Point(150, 0);
            // Because the path box is read-only, a path can only arrive through the dialog or a
            // call to SelectFile.
            m_Path.ReadOnly = true;

            m_Browse = new Button();
            m_Browse.Text = "...";
            m_Browse.Width = 30;
            m_Browse.Location = new Point(300, 0);
            m_Browse.Click += new EventHandler(m_Browse_Click);

            Controls.Add(m_Description);
            Controls.Add(m_Path);
            Controls.Add(m_Browse);
        }

        void m_Browse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog Dialog = new OpenFileDialog())
            {
                // Filter and Directory are read on every click, so changes take effect at the next
                // click, and the dialog opens in the folder of the file last chosen.
                Dialog.Filter = Filter;
                Dialog.InitialDirectory = Directory;
                // Cancelling the dialog leaves the path and Directory unchanged and raises no
                // ValueChanged.
                if (Dialog.ShowDialog() == DialogResult.OK)
                {
                    SelectFile(Dialog.FileName);
                }
            }
        }

        /// <summary>
        /// Takes a chosen file as the dialog does.
        /// </summary>
        public void SelectFile(string FileName)
        {
            m_Path.Text = FileName;
            // GetDirectoryName keeps only the folder, e.g. C:\data\log.txt gives C:\data.
            // ValueChanged is raised after both the path and Directory are set, so handlers see
            // the new values.
            Directory = System.IO.Path.GetDirectoryName(FileName);
            if (ValueChanged != null)
            {
                ValueChanged();
            }
        }
    }
}
