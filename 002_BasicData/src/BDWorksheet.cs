using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using Marshal = BasicData.BDMarshal;

using System.Drawing;
using System.Data;

namespace BasicData
{
    /// <summary>
    /// Represents a worksheet 
    /// </summary>
    public class BDWorksheet
    {
        private Excel.Worksheet m_Worksheet;

        public bool SummaryRowAbove
        {
            set
            {
                // Setting this after RelaseObjects does nothing, whereas the other members would
                // throw.
                if (m_Worksheet == null)
                {
                    return;
                }
                if (value)
                {
                    m_Worksheet.Outline.SummaryRow = Excel.XlSummaryRow.xlSummaryAbove;
                }
                else
                {
                    m_Worksheet.Outline.SummaryRow = Excel.XlSummaryRow.xlSummaryBelow;
                }
            }
        }

        public string Name
        {
            get { return m_Worksheet.Name; }
            set { m_Worksheet.Name = value; }
        }

        /// <summary>
        /// wird durch workbook aufgerufen
        /// </summary>
        /// <param name="Worksheet"></param>
        internal BDWorksheet(Excel.Worksheet Worksheet)
        {
            m_Worksheet = Worksheet;
        }

        /// <summary>
        /// Entlässt Excel-Objects aus der Speicherverwaltung
        /// </summary>
        public void RelaseObjects()
        {
            // After this call the wrapper cannot be used again.
            Marshal.ReleaseComObject(m_Worksheet);
            m_Worksheet = null;
        }

        /// <summary>
        /// Generiert den Excelbuchstaben für die Spalte
        /// </summary>
        /// <param name="ColumnNumber">Spaltennummer</param>
        /// <returns>Excelbuchstabe</returns>
        private string ColumnLetter(int ColumnNumber)
        {
            // Handles up to two letters only: 28 gives (27/26=1)+64 -> 'A' and 27%26=1+65 -> 'B',
            // so "AB"; 702 gives "ZZ". Above 702 the first character goes past 'Z', and values
            // below 1 give characters before 'A'.
            if (ColumnNumber > 26)
            {
                return string.Format("{0}{1}",
                    (char)(Convert.ToInt32((ColumnNumber - 1) / 26) + 64),
                    (char)(((ColumnNumber - 1) % 26) + 65));
            }
            else
            {
                return string.Format("{0}",
                    (char)(ColumnNumber + 64));
            }
        }

        /// <summary>
        /// Setzt den Wert in der angegebenen Zelle
        /// </summary>
        /// <param name="Column">Spalte als Buchstabe</param>
        /// <param name="Row">Zeilennnummer</param>
        /// <param name="Value">Wert, der in der Zelle ausgegeben werden soll</param>
        public void SetCellValue(string Column, int Row, object Value)
        {
            Excel.Range Range = m_Worksheet.Range[string.Format("{0}{1}", Column, Row), string.Format("{0}{1}", Column, Row)];
            Range.Value2 = Value;
            Marshal.ReleaseComObject(Range);
            Range = null;
        }

        /// <summary>
        /// Setzt den Wert in der angegebenen Zelle
        /// </summary>
        /// <param name="Column">Spaltennummer</param>
        /// <param name="Row">Zeilennnummer</param>
        /// <param name="Value">Wert, der in der Zelle ausgegeben werden soll</param>
        public void SetCellValue(int Column, int Row, object Value)
        {
            string ColumnAsLetter = ColumnLetter(Column);
            Excel.Range Range = m_Worksheet.Range[string.Format("{0}{1}", ColumnAsLetter, Row), string.Format("{0}{1}", ColumnAsLetter, Row)];
            Range.Value2 = Value;
            Marshal.ReleaseComObject(Range);
            Range = null;
        }

        /// <summary>
        /// Schreibt ein 2dim Array ausgehend von der Zelle ins Excelsheet
        /// </summary>
        /// <param name="Column">Spaltennummer</param>
        /// <param name="Row">Zeilennnummer</param>
        /// <param name="Values">Wert, der in der Zelle ausgegeben werden soll</param>
        public void SetCellValues(int Column, int Row, object[,] Values)
        {
            string StartAsLetter = ColumnLetter(Column);
            // An empty array writes nothing, and leaves the cells below and beside alone.
            if (Values.Length == 0)
            {
                return;
            }
            // Upper bounds, not counts: a 3x2 array at column 1, row 5 covers A5:B7.
            int ColumnCount = Values.GetLength(1) - 1;
            int RowCount = Values.GetLength(0) - 1;
            string EndAsLetter = ColumnLetter(Column + ColumnCount);

            Excel.Range Range = m_Worksheet.Range[StartAsLetter + Row.ToString(), EndAsLetter + (Row + RowCount).ToString()];
            // Value2 takes the whole array in one COM call, which is much faster than writing cell
            // by cell.
            Range.Value2 = Values;

            Marshal.ReleaseComObject(Range);
            Range = null;
        }

        /// <summary>
        /// Schreibt einen Datentable in das Arbeitsblatt
        /// </summary>
        /// <param name="Column">Spaltennummer</param>
        /// <param name="Row">Zeilennnummer</param>
        /// <param name="Values">Wert, der in der Zelle ausgegeben werden soll</param>
        /// <param name="WithHeader">Mit oder ohne Header?</param>
        public void SetCellValues(int Column, int Row, DataTable Values, bool WithHeader = false)
        {
            int HeaderRows = 0;
            // Header names go one per cell in the start row, and the data then starts one row
            // lower.
            if (WithHeader)
            {
                for (int columncount = 0; columncount < Values.Columns.Count; columncount++)
                {
                    SetCellValue(Column + columncount, Row, Values.Columns[columncount].ColumnName);
                }
                HeaderRows++;
            }

            // Cells are copied into an object array first so that the data block is written with a
            // single range assignment.
            object[,] CellValues = new object[Values.Rows.Count, Values.Columns.Count];
            for (int rowcount = 0; rowcount < Values.Rows.Count; rowcount++)
            {
                for (int columncount = 0; columncount < Values.Columns.Count; columncount++)
                {
                    CellValues[rowcount, columncount] = Values.Rows[rowcount][columncount];
                }
            }
            SetCellValues(Column, Row + HeaderRows, CellValues);

        }

        /// <summary>
        /// Formatiert eine Zelle als Zahl
        /// </summary>
        /// <param name="Column">Spaltennummer</param>
        /// <param name="Row">Zeilennnummer</param>
        public void SetCellNumberFormat(int Column, int Row, string Format)
        {
            string ColumnAsLetter = ColumnLetter(Column);
            Excel.Range Range = m_Worksheet.Range[string.Format("{0}{1}", ColumnAsLetter, Row), string.Format("{0}{1}", ColumnAsLetter, Row)];
            Range.NumberFormat = Format;
            Marshal.ReleaseComObject(Range);
            Range = null;
        }

        /// <summary>
        /// Setzt die Zellfarbe einer einzelnen Zelle
        /// </summary>
        /// <param name="Column">Spaltennummer</param>
        /// <param name="Row">Zeilennnummer</param>
        public void SetCellColor(int Column, int Row, System.Drawing.Color CellColor)
        {
            string ColumnAsLetter = ColumnLetter(Column);
            Excel.Range Range = m_Worksheet.Range[string.Format("{0}{1}", ColumnAsLetter, Row), string.Format("{0}{1}", ColumnAsLetter, Row)];
            // Excel expects an OLE BGR colour value, not the ARGB integer of System.Drawing.Color.
            Range.Interior.Color = ColorTranslator.ToOle(CellColor);
            Marshal.ReleaseComObject(Range);
            Range = null;


        }

        /// <summary>
        /// Setzt den Wert in der angegebenen Zelle
        /// </summary>
        /// <param name="Column">Spalte als Buchstabe</param>
        /// <param name="Row">Zeilennnummer</param>
        /// <param name="Value">Wert, der in der Zelle ausgegeben werden soll</param>
        public void SetCellValue(string Column, int Row, object Value, Color CellColor)
        {
            Excel.Range Range = m_Worksheet.Range[string.Format("{0}{1}", Column, Row), string.Format("{0}{1}", Column, Row)];
            Range.Value2 = Value;
            // White means "leave the fill unchanged", so white can never be set through this
            // overload.
            if (CellColor != Color.White)
            {
                Range.Interior.Color = ColorTranslator.ToOle(CellColor);
            }
            Marshal.ReleaseComObject(Range);
            Range = null;
        }

        /// <summary>
        /// Liest den Wert einer Zelle aus
        /// </summary>
        /// <param name="Column">Spaltennummer</param>
        /// <param name="Row">Zeilennnummer</param>
        /// <returns>Wert oder null</returns>
        public object GetCellValue(int Column, int Row)
        {
            string ColumnAsLetter = ColumnLetter(Column);
            Excel.Range Range = m_Worksheet.Range[string.Format("{0}{1}", ColumnAsLetter, Row), string.Format("{0}{1}", ColumnAsLetter, Row)];
            // Value2 returns numbers as double and dates as serial numbers; an empty cell gives
            // null.
            object Retval = Range.Value2;
            Marshal.ReleaseComObject(Range);
            Range = null;
            return Retval;
        }

        /// <summary>
        /// Liest den Wert einer Zelle aus
        /// </summary>
        /// <param name="Column">Spaltennummer</param>
        /// <param name="Row">Zeilennnummer</param>
        /// <returns>Wert oder null</returns>
        public string GetHyperlinkValue(int Column, int Row)
        {
            string ColumnAsLetter = ColumnLetter(Column);
            Excel.Range Range = m_Worksheet.Range[string.Format("{0}{1}", ColumnAsLetter, Row), string.Format("{0}{1}", ColumnAsLetter, Row)];
            string Retval = null;
            Excel.Hyperlinks Hyperlinks = Range.Hyperlinks;
            // An address is returned only if the cell has exactly one hyperlink; no link or
            // several give null.
            if (Hyperlinks.Count == 1)
            {
                IEnumerator Enumerator = Hyperlinks.GetEnumerator();
                Enumerator.Reset();
                Enumerator.MoveNext();
                // The enumerated link is a COM object too and has to be released separately.
                Excel.Hyperlink CurrentLink = (Excel.Hyperlink)Enumerator.Current;
                Retval = CurrentLink.Address;
                Marshal.ReleaseComObject(CurrentLink);
                CurrentLink = null;
            }
            Marshal.ReleaseComObject(Hyperlinks);
            Hyperlinks = null;
            Marshal.ReleaseComObject(Range);
            Range = null;
            return Retval;
        }

        /// <summary>
        /// Grouping von Zeilen
        /// </summary>
        /// <param name="Startline">Startzeile</param>
        /// <param name="Endline">Endzeile</param>
        public void GroupLines(int Startline, int Endline)
        {
            // Column A is used only to pick the rows; grouping affects whole rows from Startline
            // to Endline inclusive.
            Excel.Range Range = m_Worksheet.Range["A" + Startline.ToString(), "A" + Endline.ToString()];
            Range.Rows.Group();
            Marshal.ReleaseComObject(Range);
            Range = null;
        }
    }
}
