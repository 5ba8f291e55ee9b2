// Stand-in for the Excel interop assembly (Microsoft.Office.Interop.Excel): Excel is a host
// program these machines lack. It holds only the members that BDExcel, BDWorkbook and
// BDWorksheet call. It keeps the cells written to it, shows them in a plain window while the
// application is visible, and SaveAs writes them to the named file as tab-separated text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Range.Value2 stores values through SetCell into each worksheet's dictionary keyed by row and
    /// column; Rows turns that dictionary into text rows that SaveAs writes, Open reads back and
    /// ShowCells lists, redrawing only when the row or column count changes.
    /// </summary>
    public enum XlWBATemplate { xlWBATWorksheet = -4167 }
    public enum XlFileFormat { xlOpenXMLWorkbook = 51 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }
    public enum XlSaveConflictResolution { xlLocalSessionChanges = 2 }
    public enum XlSummaryRow { xlSummaryAbove = 0, xlSummaryBelow = 1 }

    public class Application
    {
        Form m_Window;
        ListView m_List;

        public Application()
        {
            Workbooks = new Workbooks();
        }

        public Workbooks Workbooks { get; private set; }

        public bool Visible
        {
            get { return m_Window != null; }
            set
            {
                if (value && m_Window == null)
                {
                    // Shown on the calling thread, whose message loop runs the window.
                    m_Window = new Form { Text = "Excel (stand-in)", Width = 900, Height = 500 };
                    m_List = new ListView { Dock = DockStyle.Fill, View = View.Details, GridLines = true };
                    m_Window.Controls.Add(m_List);
                    var timer = new System.Windows.Forms.Timer { Interval = 500 };
                    timer.Tick += (s, e) => ShowCells();
                    timer.Start();
                    m_Window.FormClosed += (s, e) => timer.Dispose();
                    m_Window.Show();
                }
                else if (!value && m_Window != null)
                {
                    m_Window.Close();
                    m_Window = null;
                }
            }
        }

        /// <summary>
        /// Shows the cells of the first sheet of the last workbook, one list row a sheet row.
        /// </summary>
        void ShowCells()
        {
            Workbook book = Workbooks.Items.LastOrDefault();
            if (book == null || book.Worksheets.Count == 0) return;
            string[][] rows = book.Worksheets[1].Rows();
            int columns = rows.Length == 0 ? 0 : rows.Max(r => r.Length);
            if (m_List.Columns.Count == columns && m_List.Items.Count == rows.Length) return;
            m_List.BeginUpdate();
            m_List.Columns.Clear();
            m_List.Items.Clear();
            for (int c = 0; c < columns; c++) m_List.Columns.Add(((char)('A' + c % 26)).ToString(), 100);
            foreach (string[] row in rows)
            {
                var item = new ListViewItem(row.Length > 0 ? row[0] : "");
                for (int c = 1; c < columns; c++) item.SubItems.Add(c < row.Length ? row[c] : "");
                m_List.Items.Add(item);
            }
            m_List.EndUpdate();
        }
    }

    public class Workbooks
    {
        internal List<Workbook> Items = new List<Workbook>();

        public Workbook Add(object Template)
        {
            var book = new Workbook();
            book.Worksheets.Add();
            lock (Items) Items.Add(book);
            return book;
        }

        /// <summary>
        /// Reads a file written by SaveAs back into a new workbook.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            Workbook book = Add(null);
            Worksheet sheet = book.Worksheets[1];
            string[] lines = File.ReadAllLines(Filename);
            for (int r = 0; r < lines.Length; r++)
            {
                string[] cells = lines[r].Split('\t');
                for (int c = 0; c < cells.Length; c++)
                    if (cells[c] != "") sheet.SetCell(r + 1, c + 1, cells[c]);
            }
            return book;
        }
    }

    public interface _Workbook
    {
        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local);
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public class Workbook : _Workbook
    {
        public Workbook()
        {
            Worksheets = new Sheets();
            Windows = new List<Window> { new Window() };
        }

        public Sheets Worksheets { get; private set; }

        public IEnumerable Windows { get; private set; }

        /// <summary>
        /// Writes the sheets' cells as tab-separated lines; a name without extension gets .xlsx,
        /// as Excel adds it.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            // FileFormat and the other arguments are ignored; real Excel writes an Open XML
            // workbook for xlOpenXMLWorkbook, but this stub writes plain text.
            string name = (string)Filename;
            if (Path.GetExtension(name) == "") name += ".xlsx";
            var text = new StringBuilder();
            for (int i = 1; i <= Worksheets.Count; i++)
                foreach (string[] row in Worksheets[i].Rows())
                    text.Append(string.Join("\t", row)).Append("\r\n");
            File.WriteAllText(name, text.ToString());
        }

        /// <summary>
        /// This does nothing in the stub; real Excel closes the workbook and removes it from
        /// Workbooks, whereas here it stays and can still be shown.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
        }
    }

    public class Sheets
    {
        List<Worksheet> m_Sheets = new List<Worksheet>();

        public int Count { get { return m_Sheets.Count; } }

        /// <summary>
        /// Counts from 1, as Excel does.
        /// </summary>
        public Worksheet this[object Index]
        {
            get { return m_Sheets[Convert.ToInt32(Index) - 1]; }
        }

        public Worksheet Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            var sheet = new Worksheet { Name = "Sheet" + (m_Sheets.Count + 1) };
            m_Sheets.Add(sheet);
            return sheet;
        }
    }

    public class Window
    {
        /// <summary>
        /// This is a fixed 30-row, 10-column range with no sheet, unlike Excel, where it follows
        /// the window's size and scroll position.
        /// </summary>
        public Range VisibleRange { get { return new Range(null, 1, 1, 30, 10); } }
        public int ScrollRow { get; set; }
    }

    public class Outline
    {
        public XlSummaryRow SummaryRow { get; set; }
    }

    public class Interior
    {
        public object Color { get; set; }
    }

    public class Hyperlink
    {
        public string Address { get; set; }
    }

    public class Hyperlinks : IEnumerable
    {
        List<Hyperlink> m_Links = new List<Hyperlink>();
        /// <summary>
        /// This is always empty in the stub, so Count is 0.
        /// </summary>
        public int Count { get { return m_Links.Count; } }
        public IEnumerator GetEnumerator() { return m_Links.GetEnumerator(); }
    }

    public class Worksheet
    {
        Dictionary<Tuple<int, int>, object> m_Cells = new Dictionary<Tuple<int, int>, object>();

        public Worksheet()
        {
            Outline = new Outline();
        }

        public string Name { get; set; }

        public Outline Outline { get; private set; }

        /// <summary>
        /// The whole sheet; its indexer picks a range by two cell names such as "B7".
        /// </summary>
        public Range Range { get { return new Range(this, 1, 1, int.MaxValue, int.MaxValue); } }

        internal object GetCell(int Row, int Column)
        {
            object value;
            lock (m_Cells) m_Cells.TryGetValue(Tuple.Create(Row, Column), out value);
            return value;
        }

        internal void SetCell(int Row, int Column, object Value)
        {
            lock (m_Cells) m_Cells[Tuple.Create(Row, Column)] = Value;
        }

        /// <summary>
        /// The cells from A1 to the last one written, row by row, as text.
        /// </summary>
        internal string[][] Rows()
        {
            lock (m_Cells)
            {
                int rows = m_Cells.Count == 0 ? 0 : m_Cells.Keys.Max(k => k.Item1);
                int columns = m_Cells.Count == 0 ? 0 : m_Cells.Keys.Max(k => k.Item2);
                var result = new string[rows][];
                for (int r = 0; r < rows; r++)
                {
                    result[r] = new string[columns];
                    for (int c = 0; c < columns; c++)
                    {
                        object value;
                        m_Cells.TryGetValue(Tuple.Create(r + 1, c + 1), out value);
                        result[r][c] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                return result;
            }
        }
    }

    public class Range
    {
        Worksheet m_Sheet;
        int m_Row1, m_Column1, m_Row2, m_Column2;

        internal Range(Worksheet Sheet, int Row1, int Column1, int Row2, int Column2)
        {
            m_Sheet = Sheet;
            m_Row1 = Row1; m_Column1 = Column1; m_Row2 = Row2; m_Column2 = Column2;
            Interior = new Interior();
            Hyperlinks = new Hyperlinks();
        }

        public Range this[object Cell1, object Cell2]
        {
            get
            {
                int r1, c1, r2, c2;
                ParseCell((string)Cell1, out r1, out c1);
                ParseCell((string)Cell2, out r2, out c2);
                return new Range(m_Sheet, r1, c1, r2, c2);
            }
        }

        /// <summary>
        /// "AB12" gives column 28, row 12.
        /// </summary>
        static void ParseCell(string Cell, out int Row, out int Column)
        {
            int i = 0;
            Column = 0;
            while (i < Cell.Length && char.IsLetter(Cell[i])) Column = Column * 26 + (char.ToUpper(Cell[i++]) - 'A' + 1);
            Row = int.Parse(Cell.Substring(i));
        }

        /// <summary>
        /// An array fills the range from its top left cell; one value fills every cell. Reading
        /// gives the top left cell.
        /// </summary>
        public object Value2
        {
            // This gives only the top-left cell even for a larger range, where Excel gives a
            // two-dimensional array.
            get { return m_Sheet.GetCell(m_Row1, m_Column1); }
            set
            {
                var array = value as object[,];
                for (int r = m_Row1; r <= m_Row2; r++)
                    for (int c = m_Column1; c <= m_Column2; c++)
                        m_Sheet.SetCell(r, c, array == null ? value : array[r - m_Row1, c - m_Column1]);
            }
        }

        public object NumberFormat { get; set; }
        public Interior Interior { get; private set; }
        public Hyperlinks Hyperlinks { get; private set; }
        public Range Cells { get { return this; } }
        public Range Rows { get { return this; } }
        /// <summary>
        /// This counts rows only, even when reached through Cells, where Excel's Range.Count counts
        /// every cell.
        /// </summary>
        public int Count { get { return m_Row2 - m_Row1 + 1; } }

        public object Group(object Start = null, object End = null, object By = null, object Periods = null)
        {
            // This groups nothing and leaves the outline unchanged; Excel groups the rows into an
            // outline level.
            return true;
        }
    }
}
