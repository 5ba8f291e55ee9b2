/*
 * Extends the data grid with per-column behaviour registered at run time. It attaches context
 * menus to named columns, colours cells whose text matches or differs from a value, and shows
 * integer cells as captions taken from an enum or from parallel arrays. Descriptors are kept in
 * lists, and each Add method hooks the grid events it needs at most once, guarded by the handler
 * fields. After a row is painted and after a cell value changes, every descriptor is applied to
 * the affected cells. Byte arrays are shown as a small shared bitmap, and Ctrl+C and Ctrl+V copy
 * and paste tab-separated text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace BasicControls
{
    public class BCGridView : DataGridView
    {
        /// <summary>
        /// The cell the mouse last entered. It is only updated after ActivateMouseTracking, which
        /// AddColumnContextMenu also calls, so a context-menu handler can read which cell it was
        /// opened over.
        /// </summary>
        DataGridViewCellEventArgs m_MouseLocation;
        public DataGridViewCellEventArgs MouseLocation
        {
            get { return m_MouseLocation; }
        }
        /// <summary>
        /// True when the last entered cell lies in the final row while AllowUserToAddRows is on.
        /// For example, with RowCount 5 the row with index 4 sets it.
        /// </summary>
        bool m_NewObjectRow;
        public bool NewObjectRow
        {
            get { return m_NewObjectRow; }
        }
        /// <summary>
        /// Each handler field doubles as a flag, so repeated registrations do not subscribe the
        /// same event twice.
        /// </summary>
        DataGridViewCellEventHandler m_CellEnterEvent;
        DataGridViewColumnEventHandler m_ColumnAddedEvent;
        DataGridViewColumnEventHandler m_ColumnRenamedEvent;
        DataGridViewCellEventHandler m_CellValueChangedHandler;
        DataGridViewRowPostPaintEventHandler m_RowPostPaintHandler;
        List<NamedColumnMenu> m_ColumnContextMenues = new List<NamedColumnMenu>();
        List<ColumnColorDescriptor> m_ColumnColorDescriptors = new List<ColumnColorDescriptor>();
        List<ColumnEnumDescriptor> m_ColumnEnumDescriptors = new List<ColumnEnumDescriptor>();
        /// <summary>
        /// The colour each changed cell returns to before the colour descriptors run again. Without
        /// this reset, a cell would keep a descriptor colour after its value stopped matching.
        /// </summary>
        Color m_DefaultBackgroundColor = Color.White;
        static Bitmap s_ByteArrayBitmap;


        public BCGridView()
        {

            KeyPress += new KeyPressEventHandler(BCGridView_KeyPress);
            CellFormatting += new DataGridViewCellFormattingEventHandler(BCGridView_CellFormatting);
            // Subscribes only if a text manager exists at construction, and Dispose removes the
            // subscription. The language handler rebuilds enum captions and then repaints, so the
            // post-paint pass writes the new captions into the cells.
            if (BCUserTextManager.UserTextManager != null)
            {
                BCUserTextManager.UserTextManager.LanguageChanged += new BCUserTextManager.LanguageChangedHandler(UserTextManager_LanguageChanged);
            }
        }
        void UserTextManager_LanguageChanged(BCUserTextManager UserTextManager)
        {
            for (int x = 0; x < m_ColumnEnumDescriptors.Count; x++)
            {
                m_ColumnEnumDescriptors[x].UpdateText();
            }
            Refresh();
        }
        /// <summary>
        /// Unsubscribing stops the manager from holding the disposed grid and refreshing it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (BCUserTextManager.UserTextManager != null)
            {
                BCUserTextManager.UserTextManager.LanguageChanged -= new BCUserTextManager.LanguageChangedHandler(UserTextManager_LanguageChanged);
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Any byte[] value is shown as a 10 x 10 bitmap with a one-pixel black border and a
        /// transparent interior. The one bitmap is created on the first formatting pass and shared.
        /// </summary>
        void BCGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.Value != null)
            {
                if (e.Value.GetType() == typeof(byte[]))
                {
                    if (s_ByteArrayBitmap == null)
                    {
                        Bitmap ByteArrayBitmap = new Bitmap(10, 10);
                        for (int x = 0; x < 10; x++)
                        {
                            ByteArrayBitmap.SetPixel(0, x, Color.Black);
                            ByteArrayBitmap.SetPixel(9, x, Color.Black);
                            ByteArrayBitmap.SetPixel(x, 0, Color.Black);
                            ByteArrayBitmap.SetPixel(x, 9, Color.Black);
                        }
                        s_ByteArrayBitmap = ByteArrayBitmap;
                    }
                    // FormattingApplied tells the grid that the value is already in display form,
                    // so it draws the bitmap without converting further.
                    e.Value = s_ByteArrayBitmap;
                    e.FormattingApplied = true;
                }
            }
        }
        public void ActivateMouseTracking()
        {
            // Calling this more than once subscribes CellMouseEnter only once.
            if (m_CellEnterEvent == null)
            {
                m_CellEnterEvent = new DataGridViewCellEventHandler(CellMouseEnterFunction);
                CellMouseEnter += m_CellEnterEvent;
            }
        }
        /// <summary>
        /// Registering the same column name again keeps the first menu and ignores the new one. A
        /// menu is attached by ColumnsChanged only when a column with that name is added or
        /// renamed.
        /// </summary>
        public void AddColumnContextMenu(string ColumnName, ContextMenuStrip NewContextMenu)
        {
            for (int x = 0; x < m_ColumnContextMenues.Count; x++)
            {
                if (m_ColumnContextMenues[x].ColumnName == ColumnName)
                {// already attached, so don't do it again
                    return;
                }
            }

           
            NamedColumnMenu Entry = new NamedColumnMenu();
            Entry.ColumnName = ColumnName;
            Entry.Menu = NewContextMenu;
            m_ColumnContextMenues.Add(Entry);
            ActivateMouseTracking();
            if (m_ColumnAddedEvent == null)
            {
                m_ColumnAddedEvent = new DataGridViewColumnEventHandler(ColumnsChanged);
                ColumnAdded += m_ColumnAddedEvent;
            }
            if (m_ColumnRenamedEvent == null)
            {
                m_ColumnRenamedEvent = new DataGridViewColumnEventHandler(ColumnsChanged);
                ColumnNameChanged += m_ColumnRenamedEvent;
            }


        }
        /// <summary>
        /// Matches the added or renamed column by name against the registered entries and assigns
        /// the first matching menu to the column.
        /// </summary>
        void ColumnsChanged(object Sender, DataGridViewColumnEventArgs e)
        {
            for (int x = 0; x < m_ColumnContextMenues.Count; x++)
            {
                if (m_ColumnContextMenues[x].ColumnName == e.Column.Name)
                {
                    e.Column.ContextMenuStrip = m_ColumnContextMenues[x].Menu;
                    return;
                }
            }
        }
        void CellMouseEnterFunction(object sender, DataGridViewCellEventArgs location)
        {
            m_MouseLocation = location;
            if (AllowUserToAddRows)
            {// check wether this could be the New Object Row
                // With AllowUserToAddRows on, the grid's last row is the row for entering a new
                // record, so entering it is reported separately from data rows.
                if (location.RowIndex + 1 == RowCount)
                {
                    m_NewObjectRow = true;
                    return;
                }
            }
            m_NewObjectRow = false;
        }
        class NamedColumnMenu
        {
            public ContextMenuStrip Menu;
            public string ColumnName;
        }
        /// <summary>
        /// A rule that colours a cell in one named column when the cell's text equals, or differs
        /// from, a fixed string.
        /// </summary>
        public struct ColumnColorDescriptor
        {
            Color m_CellColor;
            string m_CompareValue;
            string m_ColumnName;
            bool m_Equality;
            public ColumnColorDescriptor(Color CellColor, string CompareValue, string ColumnName, bool Equality)
            {
                m_CellColor = CellColor;
                m_CompareValue = CompareValue;
                m_ColumnName = ColumnName;
                m_Equality = Equality;
            }
            /// <summary>
            /// A null value is compared as "", so with Equality false and CompareValue "" any null
            /// cell stays uncoloured. The rule only ever sets a colour and never clears one, and
            /// with several rules on one column the last matching rule wins.
            /// </summary>
            public void SetColor(DataGridViewCell CurrentCell)
            {
                if (CurrentCell.OwningColumn.Name == m_ColumnName)
                {// Compare Value has to be applied also
                    string CurrentValue = "";
                    if (CurrentCell.Value != null)
                    {
                        CurrentValue = CurrentCell.Value.ToString();
                    }
                    if (m_Equality == true)
                    {
                        if (CurrentValue == m_CompareValue)
                        {
                            CurrentCell.Style.BackColor = m_CellColor;
                        }
                    }
                    else
                    {
                        if (CurrentValue != m_CompareValue)
                        {
                            CurrentCell.Style.BackColor = m_CellColor;
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Each call adds another rule, even for a column that already has one, and rules run in
        /// the order they were added.
        /// </summary>
        public void AddColumnColorDescriptor(Color CellColor, string CompareValue, string ColumnName, bool Equality)
        {
            if (m_CellValueChangedHandler == null)
            {
                m_CellValueChangedHandler = new DataGridViewCellEventHandler(BCGridView_CellValueChanged);
                CellValueChanged += m_CellValueChangedHandler;
                RowPostPaint += new DataGridViewRowPostPaintEventHandler(BCGridView_RowPostPaint);
            }
            if (m_RowPostPaintHandler == null)
            {
                m_RowPostPaintHandler = new DataGridViewRowPostPaintEventHandler(BCGridView_RowPostPaint);
                RowPostPaint += m_RowPostPaintHandler;
            }
            m_ColumnColorDescriptors.Add(new ColumnColorDescriptor(CellColor, CompareValue, ColumnName, Equality));
        }
        /// <summary>
        /// Shows integer cells of one column as captions, in the same cell, by giving the cell a
        /// custom format string that is a quoted literal. Captions come from an enum or from arrays
        /// supplied by the caller. m_Values and m_Caption are parallel: the caption for m_Values[i]
        /// is m_Caption[i].
        /// </summary>
        public class ColumnEnumDescriptor
        {
            public string ColumnName
            {
                get { return this.m_ColumnName; }
            }

            /// <summary>
            /// Handlers that, when attached, supply the caption instead of the arrays. The first
            /// receives the integer value and the second receives the cell; if both are attached,
            /// FormatEvent is used.
            /// </summary>
            public delegate string EnumEventHandler(int CurrentCellValue);
            public delegate string EnumEventHandler2(DataGridViewCell CurrentCell);
            public event EnumEventHandler FormatEvent;
            public event EnumEventHandler2 FormatEvent2;
            private string m_ColumnName;
            private Type m_EnumType;
            private bool m_SetNullvalues;
            private string[] m_Caption;
            private int[] m_Values;

            /// <summary>
            /// Each enum member's caption is its CaptionAttribute when it has one; otherwise it is
            /// the user text for its TextIDAttribute, with "" as the second argument. The numeric
            /// value of each member is stored at the same index.
            /// </summary>
            public ColumnEnumDescriptor(string ColumnName, Type EnumType, bool SetNullvalues)
            {
                m_ColumnName = ColumnName;
                m_EnumType = EnumType;
                m_SetNullvalues = SetNullvalues;

                Array Values = Enum.GetValues(EnumType);
                m_Caption = new string[Values.Length];
                m_Values = new int[Values.Length];
                int x = 0;
                foreach (Enum Value in Values)
                {
                    string Caption = BCEnumHelper.GetAttributeValue<CaptionAttribute, string>(Value, (x1) => { return x1.Caption; });
                    if (Caption != null)
                    {
                        m_Caption[x] = Caption;
                    }
                    else
                    {
                        int TextID = BCEnumHelper.GetAttributeValue<TextIDAttribute, int>(Value, (x1) => { return x1.TextID; });
                        m_Caption[x] = BCUserTextManager.UserTextManager.GetText(TextID,"");
                    }
                    m_Values[x] = Convert.ToInt32(Value);
                    x++;
                }
            }
            /// <summary>
            /// Rebuilds only the captions, in the order Enum.GetValues returns the members, so they
            /// still line up with m_Values built in the constructor. Descriptors built from arrays
            /// have no enum type and are left as they are.
            /// </summary>
            public void UpdateText()
            {
                if (m_EnumType != null)
                {
                    Array Values = Enum.GetValues(m_EnumType);
                    int x = 0;
                    m_Caption = new string[Values.Length];
                    foreach (Enum Value in Values)
                    {
                        string Caption = BCEnumHelper.GetAttributeValue<CaptionAttribute, string>(Value, (x1) => { return x1.Caption; });
                        if (Caption != null)
                        {
                            m_Caption[x] = Caption;
                        }
                        else
                        {
                            int TextID = BCEnumHelper.GetAttributeValue<TextIDAttribute, int>(Value, (x1) => { return x1.TextID; });
                            m_Caption[x] = BCUserTextManager.UserTextManager.GetText(TextID,"");
                        }
                        x++;
                    }
                }

            }
            /// <summary>
            /// The two arrays are used as given. Lookups read m_Caption at the index where m_Values
            /// matched, so Caption must be at least as long as Values.
            /// </summary>
            public ColumnEnumDescriptor(string ColumnName, string[] Caption, int[] Values,bool SetNullvalues)
            {
                m_ColumnName = ColumnName;
                m_EnumType = null;
                m_SetNullvalues = SetNullvalues;
                m_Caption = Caption;
                m_Values = Values;
            }
            /// <summary>
            /// Starts with no captions, so every value shows as itself until Update supplies the
            /// arrays.
            /// </summary>
            public ColumnEnumDescriptor(string ColumnName, bool SetNullvalues)
            {
                m_ColumnName = ColumnName;
                m_EnumType = null;
                m_SetNullvalues = SetNullvalues;
                m_Caption = new string[0];
                m_Values = new int[0];
            }
            public void Update(string[] Caption, int[] Values)
            {
                m_Caption = Caption;
                m_Values = Values;
            }
            /// <summary>
            /// Returns the caption for the cell's integer value, or the integer itself when no
            /// caption matches. A null, DBNull or non-int value fails the cast and is looked up as
            /// 0.
            /// </summary>
            public object GetDisplayObject(DataGridViewCell CurrentCell)
            {
                int Value = 0;
                if ((CurrentCell.Value == null) || (CurrentCell.Value == System.DBNull.Value))
                {
                    if (m_SetNullvalues)
                    {
                        Value = 0;
                    }
                }
                try
                {
                    // The unboxing cast only succeeds for a boxed int, so for example a long or a
                    // string in the cell leaves Value at 0.
                    Value = (int)CurrentCell.Value;
                }
                catch
                {
                }
                for (int x = 0; x < m_Values.Length; x++)
                {
                    if (m_Values[x] == Value)
                    {
                        return m_Caption[x];
                    }
                }
                return Value;
            }
            /// <summary>
            /// Acts only on cells of its own column. With SetNullvalues, a null or DBNull cell is
            /// first given the value 0, which is written back into the cell.
            /// </summary>
            public void SetValue(DataGridViewCell CurrentCell)
            {
                if (CurrentCell.OwningColumn.Name == m_ColumnName)
                {
                    int Value = 0;
                    if ((CurrentCell.Value == null) || (CurrentCell.Value == System.DBNull.Value))
                    {
                        if (m_SetNullvalues)
                        {
                            CurrentCell.Value = 0;
                        }
                    }
                    if (CurrentCell.Value != null)
                    {
                        try
                        {
                            Value = (int)CurrentCell.Value;
                        }
                        catch
                        {
                        }
                    }
                    if ((FormatEvent != null) || (FormatEvent2 != null))
                    {
                        if (FormatEvent != null)
                        {
                            // The caption is wrapped in double quotes because text inside quotes
                            // in a .NET custom format string is printed literally, so the cell's
                            // number is replaced by that text. For example, value 2 with values
                            // {0, 1, 2} and captions {"A", "B", "C"} gets the format "\"C\"" and
                            // shows C.
                            CurrentCell.Style.Format = "\"" + FormatEvent(Value) + "\"";
                        }
                        else
                        {
                            CurrentCell.Style.Format = "\"" + FormatEvent2(CurrentCell) + "\"";
                        }
                    }
                    else
                    {
                        for (int x = 0; x < m_Values.Length; x++)
                        {
                            if (m_Values[x] == Value)
                            {
                                CurrentCell.Style.Format = "\"" + m_Caption[x] + "\"";
                                return;
                            }
                        }
                        // A value without a caption shows as itself.
                        CurrentCell.Style.Format = "";
                    }
                }
            }
        }
        /// <summary>
        /// Each call adds a descriptor even if one already exists for the column.
        /// GetColumnEnumDescriptor returns the first one added for a name.
        /// </summary>
        public void AddColumnEnumDescriptor(string ColumnName, Type EnumType, bool SetNullvalues)
        {
            if (m_CellValueChangedHandler == null)
            {
                m_CellValueChangedHandler = new DataGridViewCellEventHandler(BCGridView_CellValueChanged);
                CellValueChanged += m_CellValueChangedHandler;
            }
            if (m_RowPostPaintHandler == null)
            {
                m_RowPostPaintHandler = new DataGridViewRowPostPaintEventHandler(BCGridView_RowPostPaint);
                RowPostPaint += m_RowPostPaintHandler;
            }
            m_ColumnEnumDescriptors.Add(new ColumnEnumDescriptor(ColumnName, EnumType, SetNullvalues));
        }
        public void AddColumnEnumDescriptor(ColumnEnumDescriptor NewEnumDescriptor)
        {
            if (m_CellValueChangedHandler == null)
            {
                m_CellValueChangedHandler = new DataGridViewCellEventHandler(BCGridView_CellValueChanged);
                CellValueChanged += m_CellValueChangedHandler;
            }
            if (m_RowPostPaintHandler == null)
            {
                m_RowPostPaintHandler = new DataGridViewRowPostPaintEventHandler(BCGridView_RowPostPaint);
                RowPostPaint += m_RowPostPaintHandler;
            }
            m_ColumnEnumDescriptors.Add(NewEnumDescriptor);
        }
        /// <summary>
        /// Compares names exactly, including case. Returns null when no descriptor was added for
        /// the column.
        /// </summary>
        public ColumnEnumDescriptor GetColumnEnumDescriptor(string ColumnName)
        {
            for (int x = 0; x < m_ColumnEnumDescriptors.Count; x++)
            {
                if (ColumnName == m_ColumnEnumDescriptors[x].ColumnName)
                {
                    return m_ColumnEnumDescriptors[x];
                }
            }
            return null;
        }
        /// <summary>
        /// After each row is painted, every colour rule and then every enum descriptor is applied
        /// to each cell of that row, so the colour and caption follow the current values.
        /// </summary>
        void BCGridView_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            for (int colIndex = 0; colIndex < Columns.Count; colIndex++)
            {
                DataGridViewCell CurrentCell = Rows[e.RowIndex].Cells[colIndex];
                for (int x = 0; x < m_ColumnColorDescriptors.Count; x++)
                {
                    m_ColumnColorDescriptors[x].SetColor(CurrentCell);
                }
                for (int x = 0; x < m_ColumnEnumDescriptors.Count; x++)
                {
                    m_ColumnEnumDescriptors[x].SetValue(CurrentCell);
                }
            }
        }
        /// <summary>
        /// Negative indices come from header cells, which have no cell in Rows, so they are
        /// skipped. The colour is reset to the default before the rules run again, and any
        /// exception from a rule or a format handler is swallowed.
        /// </summary>
        void BCGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            if (e.ColumnIndex < 0)
            {
                return;
            }
            try
            {
                DataGridViewCell CurrentCell = Rows[e.RowIndex].Cells[e.ColumnIndex];
                CurrentCell.Style.BackColor = m_DefaultBackgroundColor;
                for (int x = 0; x < m_ColumnColorDescriptors.Count; x++)
                {
                    m_ColumnColorDescriptors[x].SetColor(CurrentCell);
                }
                for (int x = 0; x < m_ColumnEnumDescriptors.Count; x++)
                {
                    m_ColumnEnumDescriptors[x].SetValue(CurrentCell);
                }
            }
            catch
            {
            }
        }
        void BCGridView_KeyPress(object sender, KeyPressEventArgs e)
        {

            switch (e.KeyChar)
            {
                case (char)3:// CTRL-C
                    DataObject TheData = GetClipboardContent();
                    // With no cell selected there is nothing to copy.
                    if (TheData != null)
                    {
                        Clipboard.SetDataObject(TheData);
                    }
                    break;
                case (char)22://CTRL-V
                    PasteClipboard();
                    break;
            }
        }
        /// <summary>
        /// Writes tab-separated text into the grid, starting at the current cell. Each non-empty
        /// line fills the next row, and each field fills the next column to the right. Fields past
        /// the last column are dropped, lines past the last row are ignored, and empty lines do not
        /// move to the next row.
        /// </summary>
        void PasteClipboard()
        {
            try
            {
                String TheClipboard = Clipboard.GetText();
                // \r\n and a lone \n both become \r before splitting on \r. For example,
                // "a\tb\r\nc\td" and "a\tb\nc\td" both become the lines "a\tb" and "c\td".
                TheClipboard = TheClipboard.Replace("\r\n", "\r").Replace("\n", "\r"); // One line end
                string[] Lines = TheClipboard.Split('\r');

                int FailedUpdates = 0;
                // Without a current cell, e.g. in an empty grid, there is no place to paste to.
                if (CurrentCell == null)
                {
                    return;
                }
                int RowIndex = CurrentCell.RowIndex;
                int ColIndex = CurrentCell.ColumnIndex;
                DataGridViewCell TheCell;
                foreach (string Line in Lines)
                {
                    if ((RowIndex < RowCount) && (Line.Length > 0))
                    {
                        string[] Fields = Line.Split('\t');
                        for (int x = 0; x < Fields.Length; x++)
                        {
                            if (ColIndex + x >= ColumnCount)
                            {
                                break;
                            }
                            TheCell = this[ColIndex + x, RowIndex];
                            // A cell is written only when it already holds a value whose text
                            // differs from the field, so cells that are null are left empty.
                            if ((TheCell.Value != null) && (TheCell.Value.ToString() != Fields[x]))
                            {
                                if (TheCell.ReadOnly == false)
                                {
                                    // The text is converted to the cell's ValueType. A conversion
                                    // that throws FormatException ends the whole paste, but cells
                                    // written before it keep their new values.
                                    TheCell.Value = Convert.ChangeType(Fields[x], TheCell.ValueType);
                                }
                                else
                                {// can't update
                                    FailedUpdates++;
                                }
                            }
                        }
                        RowIndex++;
                    }
                }
                if (FailedUpdates > 0)
                {
                    MessageBox.Show(string.Format("{0} updates failed due to read only column setting", FailedUpdates));
                }
            }
            catch (FormatException)
            {
                MessageBox.Show("The data you pasted is in the wrong format for the cell");

            }
            return;
        }

    }
}
