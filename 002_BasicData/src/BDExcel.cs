/*
 * Wraps an Excel application started through COM interop and keeps every BDWorkbook it creates or
 * opens, so that RelaseObjects can release the workbooks and their worksheets before the
 * application itself. A caller either goes step by step (CreateApplication, then CreateWorkbook or
 * OpenWorkbook, then a worksheet from the workbook) or uses CreateBasicObjects, which runs the
 * same steps and reports failures to an error collector. Methods that can fail return null or
 * false and give the reason through a ref string. WriteSimpleTable chains these steps to put a
 * DataTable into a new .xlsx file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using Marshal = BasicData.BDMarshal;
using System.Reflection;

namespace BasicData
{
    public class BDExcel
    {
        /// <summary>
        /// Null until CreateApplication succeeds and again after RelaseObjects; while it is null,
        /// Visible throws, and CreateWorkbook and OpenWorkbook return an error instead.
        /// </summary>
        private Excel.Application m_Application;
        private List<BDWorkbook> m_Workbooks;
        /// <summary>
        /// Runs the two-object overload and then fetches worksheet 1, because Excel's sheet
        /// collection counts from 1. If the worksheet can't be had, the application goes through
        /// RelaseObjects and Excel comes back null.
        /// </summary>
        public static bool CreateBasicObjects(out BDExcel Excel, out BDWorkbook Workbook, out BDWorksheet Worksheet, ErrorCollector.IECCollector ErrorCollector)
        {
            Worksheet = null;
            if (CreateBasicObjects(out Excel, out Workbook, ErrorCollector) == false)
            {
                return false;
            }
            string Error = "";
            Worksheet = Workbook.GetCreateWorksheet(1, ref Error);
            if (Worksheet == null)
            {
                ErrorCollector.AddError(string.Format("Error creating Excel worksheet: {0}", Error));
                Excel.RelaseObjects();
                Excel = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Excel is null on every failure path; when the workbook can't be made, the application
        /// already started is passed to RelaseObjects before Excel is cleared.
        /// </summary>
        public static bool CreateBasicObjects(out BDExcel Excel, out BDWorkbook Workbook, ErrorCollector.IECCollector ErrorCollector)
        {
            Excel = null;
            Workbook = null;
            Excel = new BDExcel();
            string Error ="";
            if (Excel.CreateApplication(false, ref Error) == false)
            {
                ErrorCollector.AddError(string.Format("Error starting Excel: {0}", Error));
                Excel = null;
                return false;
            }
            Workbook = Excel.CreateWorkbook(ref Error);
            if (Workbook == null)
            {
                ErrorCollector.AddError(string.Format("Error creating Excel workbook: {0}", Error));
                Excel.RelaseObjects();
                Excel = null;
                return false;
            }
            return true;
        }

        public BDExcel()
        {
            m_Workbooks = new List<BDWorkbook>();
        }

        public bool Visible
        {
            get 
            {
                return m_Application.Visible;
            }
            set
            {
                m_Application.Visible = value;
            }
        }

        /// <summary>
        /// Creates the application through the interop type, which stands for its COM class.
        /// </summary>
        public bool CreateApplication(bool Visible, ref string Error)
        {
            // An exception while starting, for example when Excel isn't installed, becomes an
            // Error message and a false result.
            try
            {
                m_Application = new Excel.Application();
                if (m_Application == null)
                {
                    Error = "EXCEL could not be started. Check that your office installation and project references are correct.";
                    return false;
                }
                m_Application.Visible = Visible;
                
            }
            catch (Exception Ex)
            {
                Error = "Error while starting Excel: " + Ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Workbooks are released first, each releasing its own worksheets, and only then the
        /// application, so child COM objects go before their parent. m_Application is null
        /// afterwards, so Visible and CreateWorkbook need a new CreateApplication.
        /// </summary>
        public void RelaseObjects()
        {
            for (int i = 0; i < m_Workbooks.Count; i++)
            {
                m_Workbooks[i].RelaseObjects();
            }
            Marshal.ReleaseComObject(m_Application);
            m_Application = null;
            GC.Collect();
        }

        public BDWorkbook CreateWorkbook(ref string Error)
        {
            try
            {
                if (m_Application == null)
                {
                    Error = "EXCEL is not available";
                    return null;
                }
                // xlWBATWorksheet makes a workbook holding a single worksheet, which
                // GetCreateWorksheet(1, ...) then finds.
                Excel.Workbook xlWorkBook = m_Application.Workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
                if (xlWorkBook == null)
                {
                    Error = "EXCEL workbook can't be created";
                    return null;
                }
                BDWorkbook BDWorkBook = new BDWorkbook(xlWorkBook);
                m_Workbooks.Add(BDWorkBook);
                return BDWorkBook;
            }
            catch (Exception Ex)
            {
                Error = "Error while creating Excel workbook: " + Ex.Message;
                return null;
            }
        }

        public BDWorkbook OpenWorkbook(string Filename, ref string Error)
        {
            try
            {
                if (m_Application == null)
                {
                    Error = "EXCEL is not available";
                    return null;
                }
                // Missing.Value leaves each optional Open parameter at Excel's own default.
                Excel.Workbook xlWorkBook = m_Application.Workbooks.Open(Filename, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                if (xlWorkBook == null)
                {
                    Error = "EXCEL workbook can't be opened";
                    return null;
                }
                BDWorkbook BDWorkBook = new BDWorkbook(xlWorkBook);
                m_Workbooks.Add(BDWorkBook);
                return BDWorkBook;
            }
            catch (Exception Ex)
            {
                Error = "Error while creating Excel workbook: " + Ex.Message;
                return null;
            }
        }


        /// <summary>
        /// Writes one header cell per table column with the column name, then the table's values,
        /// and saves under FullFileName, where SaveAs picks a numbered name if that .xlsx already
        /// exists. If Excel doesn't start, the method returns without writing or reporting
        /// anything.
        /// </summary>
        public static void WriteSimpleTable(DataTable Values, string FullFileName = "")
        {
            BDExcel Excel = new BDExcel();
            string Error="";
            if (Excel.CreateApplication(false, ref Error))
            {
                BDWorkbook Workbook = Excel.CreateWorkbook(ref Error);
                // Without a workbook or a worksheet nothing is written, and the application is
                // released.
                BDWorksheet Worksheet = (Workbook == null) ? null : Workbook.GetCreateWorksheet(1, ref Error);
                if (Worksheet == null)
                {
                    Excel.RelaseObjects();
                    return;
                }

                // The table's column i goes to position i+1, since Excel numbers cells from 1.
                for(int i=0;i<Values.Columns.Count;i++)
                {
                    Worksheet.SetCellValue(i+1, 1, Values.Columns[i].ColumnName);
                }
                // Values start at (1, 2), one step past the header cells written with second
                // coordinate 1.
                Worksheet.SetCellValues(1, 2, Values, false);

                // When saving fails, the workbook stays open and Excel is made visible, so the
                // table remains on screen; either way the wrappers are released afterwards.
                if (!Workbook.SaveAs(FullFileName, ref Error))
                {
                    Excel.Visible = true;
                }
                else
                {
                    Workbook.Close();
                }

                Excel.RelaseObjects();
                Excel = null;
                Workbook = null;

            }
        }
    }
}
