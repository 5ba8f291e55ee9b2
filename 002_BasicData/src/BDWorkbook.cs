/*
 * Wraps one Excel workbook and keeps every BDWorksheet it hands out, so RelaseObjects can release
 * those worksheets before the workbook itself. It saves the workbook as .xlsx, closes it, fetches
 * or appends worksheets by Excel's 1-based index, and scrolls the window paired with a given
 * worksheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using Marshal = BasicData.BDMarshal;
using System.Reflection;

namespace BasicData
{
    public class BDWorkbook
    {
       private Excel.Workbook m_Workbook;
       private List<BDWorksheet> m_Worksheets;

        internal BDWorkbook(Excel.Workbook Workbook)
        {
            m_Workbook = Workbook;
            m_Worksheets = new List<BDWorksheet>();
        }

        public bool SaveAs(string Name, ref string Error, bool interactive = false)
        {
            try
            {
                string fileName = Name;
                if (!interactive)
                {
                    // Check if file exists and rename in that case
                    int postFix = 0;
                    // Unless interactive is true, an existing file gets a numbered name: with
                    // report.xlsx and report(1).xlsx present, Name "report" is saved as report(2).
                    // The check looks for Name plus .xlsx, so Name is expected without an
                    // extension.
                    while (File.Exists(fileName + ".xlsx"))
                    {
                        postFix++;
                        fileName = Name + string.Format("({0})", postFix);
                    }
                }

                ((Excel._Workbook)m_Workbook).SaveAs(fileName, Excel.XlFileFormat.xlOpenXMLWorkbook, Missing.Value,
                    Missing.Value, false, false, Excel.XlSaveAsAccessMode.xlNoChange,
                    Excel.XlSaveConflictResolution.xlLocalSessionChanges, Missing.Value,
                    Missing.Value, Missing.Value, Missing.Value);
                return true;
            }
            catch (Exception Ex)
            {
                Error = "Error while saving Excel workbook: " + Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Passes Missing.Value for every Close argument, leaving Excel's defaults for unsaved
        /// changes.
        /// </summary>
        public void Close()
        {
            ((Excel._Workbook)m_Workbook).Close(Missing.Value, Missing.Value, Missing.Value);
        }

        /// <summary>
        /// Releases the tracked worksheets before the workbook; m_Workbook is null afterwards, so
        /// the worksheet methods then report that the workbook is unavailable.
        /// </summary>
        public void RelaseObjects()
        { 
            for (int i = 0; i< m_Worksheets.Count; i++)
            {
                m_Worksheets[i].RelaseObjects();
            }
            Marshal.ReleaseComObject(m_Workbook);
            m_Workbook = null;
        }

        /// <summary>
        /// Returns sheet index if it exists and appends a new sheet when index is exactly one past
        /// the last; with one sheet, index 2 adds a sheet and index 3 is an error. Each call wraps
        /// and tracks a new BDWorksheet, even for a sheet fetched before.
        /// </summary>
        public BDWorksheet GetCreateWorksheet(int index, ref string Error)
        {
            try
            {
                if (m_Workbook == null)
                {
                    Error = "EXCEL workbook is not available";
                    return null;
                }
                Excel.Worksheet worksheet = null;
                if (m_Workbook.Worksheets.Count >= index)
                {
                    worksheet = m_Workbook.Worksheets[index];
                }
                else
                {
                    if (m_Workbook.Worksheets.Count == index - 1)
                    {
                        worksheet = m_Workbook.Worksheets.Add();
                    }
                    else
                    {
                        Error = string.Format("EXCEL worksheet with index {0} is not available", index - 1);
                        return null;
                    }
                }
                BDWorksheet BDWorksheet = new BDWorksheet(worksheet);
                m_Worksheets.Add(BDWorksheet);
                return BDWorksheet;
            }
            catch (Exception Ex)
            {
                Error = "Error while creating Excel workbook: " + Ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Unlike GetCreateWorksheet it never adds a sheet; an index beyond the count ends in the
        /// catch.
        /// </summary>
        public BDWorksheet GetWorksheet(int index, ref string Error)
        {
            try
            {
                if (m_Workbook == null)
                {
                    Error = "EXCEL workbook is not available";
                    return null;
                }
                Excel.Worksheet worksheet = (Excel.Worksheet)m_Workbook.Worksheets[index];
                if (worksheet == null)
                {
                    Error = string.Format("EXCEL worksheet with index {0} is not available", index);
                    return null;
                }
                BDWorksheet BDWorksheet = new BDWorksheet(worksheet);
                m_Worksheets.Add(BDWorksheet);
                return BDWorksheet;
            }
            catch (Exception Ex)
            {
                Error = "Error while creating Excel workbook: " + Ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Finds the position of Worksheet among the tracked wrappers and scrolls the workbook
        /// window at that same position; a worksheet not tracked here changes nothing.
        /// </summary>
        public void ScrollRow(BDWorksheet Worksheet, int Row)
        {
            for (int i = 0; i < m_Worksheets.Count; i++)
            {
                if (Worksheet == m_Worksheets[i])
                {
                    int j = 0;
                    foreach (Excel.Window win in m_Workbook.Windows)
                    {
                        if (j == i)
                        {
                            int NoOfRows = (int)win.VisibleRange.Cells.Rows.Count;
                            // Puts Row near the bottom of the visible area: with 30 visible rows,
                            // Row 100 gives a top row of 72, so rows 72 to 101 show; small rows
                            // clamp to 1.
                            Row = Row - NoOfRows + 2;
                            if (Row < 1)
                                Row = 1;
                            win.ScrollRow = Row;
                        }
                        j++;

                    }
                    break;
                }
            }
        }
    }
}
