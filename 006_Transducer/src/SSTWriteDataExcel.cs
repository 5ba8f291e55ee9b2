/*
 * A control that periodically reads a set of configured registers from a connected sensor and logs
 * each pass as one row in a new Excel worksheet. The constructor builds the delay editor and
 * start/stop buttons, opens Excel, and writes three header rows with one column per register after
 * the date and time columns. Start launches a background thread that calls ReadRegisters once per
 * delay interval until the stop flag is set. Stop and Cleanup set that flag and abort the thread,
 * and Cleanup also releases the Excel objects.
 */
using System;
using BasicControls;
using BasicInterfaces;
using ErrorCollector;
using ModbusCommunication;
using BasicData;
using System.Threading;
using SC = BasicControls.BCUserTextManager;

namespace Transducer
{
    class SSTWriteDataExcel : BCBasicUserControl
    {
        SSTSensorProxy m_SensorProxy;

        IECCollector m_ErrorCollector;

        BCIntegerEditor m_DelayValue;

        BCButton m_ExecuteButton;
        BCButton m_StopButton;

        /// <summary>
        /// Delay between measurements in seconds. It is static, so the last value used seeds the
        /// editor of any control created later.
        /// </summary>
        static int s_Delay = 60;

        SSTConfigurationBase m_ConfigurationBase;

        // true, if monitoring should be stopped
        bool m_StopThread;

        // excel document 
        BDExcel m_Excel;

        /// <summary>
        /// Stays null if Excel could not be opened, which the start handler checks before a thread
        /// is launched.
        /// </summary>
        BDWorkbook m_Workbook;
        BDWorksheet m_Worksheet;

        /// <summary>
        /// Worker that runs ReadThreadFunction; it is replaced on each start and cleared on stop.
        /// </summary>
        Thread m_ReadThread;

        /// <summary>
        /// Next worksheet row to write. Rows 1 to 3 hold the headers and row 4 stays empty, so data
        /// starts at row 5.
        /// </summary>
        int m_RowIndex = 5;


        public SSTWriteDataExcel(IECCollector ErrorCollector,
                SSTSensorProxy SensorProxy,
                SSTConfigurationBase ConfigurationBase)
        {
            m_ErrorCollector = ErrorCollector;

            m_SensorProxy = SensorProxy;

            m_ConfigurationBase = ConfigurationBase;

            // Controls are built before Excel is opened, so the user interface exists even if the
            // Excel setup below throws.
            Init();

            String serror = "";
            // Any failure here is swallowed; the control remains usable, and the start handler
            // reports that Excel is missing when the worksheet is null.
            try
            {
                m_Excel = new BDExcel();
                m_Excel.CreateApplication(true, ref serror);
                m_Workbook = m_Excel.CreateWorkbook(ref serror);
                m_Worksheet = m_Workbook.GetCreateWorksheet(1, ref serror);

                // write headline for each column, and the register name for each register
                Object[,] oarray = new Object[1, m_ConfigurationBase.Registers.Count + 2];
                // The second header row carries each register's unit and the third its value or
                // type identifier; both are empty above the date and time columns.
                Object[,] oarray2 = new Object[1, m_ConfigurationBase.Registers.Count + 2];
                Object[,] oarray3 = new Object[1, m_ConfigurationBase.Registers.Count + 2];

                // time columns
                oarray[0, 0] = "Date";
                oarray2[0, 0] = "";
                oarray3[0, 0] = "";
                oarray[0, 1] = "Time";
                oarray2[0, 1] = "";
                oarray3[0, 1] = "";

                // value columns
                for (int i = 0; i < m_ConfigurationBase.Registers.Count; i++)
                {
                    // device name 
                    int device = m_ConfigurationBase.Registers[i].Device;
                    // A negative index means no device matches the register, and the column header
                    // then starts with an empty device name.
                    int deviceindex = m_ConfigurationBase.GetDeviceIndex(device);
                    String sdevicename = "";
                    if (deviceindex >= 0)
                        sdevicename = m_ConfigurationBase.Devices[deviceindex].Name;

                    String squantity = m_ConfigurationBase.Registers[i].Get_Quantity_Identifier();
                    oarray[0, i + 2] = String.Format("{0} {1}", sdevicename, squantity);
                    oarray2[0, i + 2] = m_ConfigurationBase.Registers[i].Unit;
                    String svalueid = m_ConfigurationBase.Registers[i].Get_Value_or_Type_Identifier();
                    oarray3[0, i + 2] = svalueid;
                }

                // The second argument selects the row, so the three arrays become header rows 1, 2
                // and 3, each starting in column 1.
                m_Worksheet.SetCellValues(1, 1, oarray);
                m_Worksheet.SetCellValues(1, 2, oarray2);
                m_Worksheet.SetCellValues(1, 3, oarray3);

            }
            catch
            {
            }
        }



        /// <summary>
        /// Stacks the delay editor, start button and stop button one layout line apart, wiring the
        /// two buttons to their click handlers.
        /// </summary>
        void Init()
        {
            int line = 0;

            m_DelayValue = new BCIntegerEditor(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.DELAY), s_Delay);
            m_DelayValue.Location = BCConstants.GetLocation(0, line);
            Controls.Add(m_DelayValue);
            line++;

            m_ExecuteButton = new BCButton();
            m_ExecuteButton.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.START);
            m_ExecuteButton.Location = BCConstants.GetLocation(5, line);
            m_ExecuteButton.Click += new EventHandler(m_ExecuteButton_Click);
            Controls.Add(m_ExecuteButton);
            line++;

            m_StopButton = new BCButton();
            m_StopButton.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.STOP);
            m_StopButton.Location = BCConstants.GetLocation(5, line);
            m_StopButton.Click += new EventHandler(m_StopButton_Click);
            Controls.Add(m_StopButton);
            line++;

        }

        /// <summary>
        /// Stops logging for good: sets the stop flag, aborts the worker, waits one second, then
        /// releases the Excel objects.
        /// </summary>
        public void Cleanup()
        {
            m_StopThread = true;

            if (m_ReadThread != null)
                m_ReadThread.Abort();

            //visible excel existiert bereits ohne dass es geschlossen werden muss
            Thread.Sleep(1000);

            // Errors during release are ignored, for instance when Excel was never created.
            try
            {
                m_Excel.RelaseObjects();
            }
            catch
            {
            }
        }

        void m_ExecuteButton_Click(object sender, EventArgs e)
        {
            // Preconditions are checked in order (connection, worksheet, at least one register),
            // and the first one that fails shows a message and nothing is started.
            if (m_SensorProxy.ConnectionAvailable == SSTSensorProxy.T_ConnectionType.NoConnection)
            {
                System.Windows.Forms.MessageBox.Show(SC.UserTextManager.GetText(SC.ID.NOT_CONNECTED), SSTUserTextManager.UserText.GetText(GlobalTextID.USERERROR));
                return;
            }

            if (m_Worksheet == null)
            {
                System.Windows.Forms.MessageBox.Show(SC.UserTextManager.GetText(SC.ID.EXCEL_NOT_AVAILABLE), SSTUserTextManager.UserText.GetText(GlobalTextID.USERERROR));
                return;
            }

            if (m_ConfigurationBase.Registers.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(SC.UserTextManager.GetText(SC.ID.NO_REGISTER_OPENED), SSTUserTextManager.UserText.GetText(GlobalTextID.USERERROR));
                return;
            }


            // start read thread
            m_StopThread = false;
            ThreadStart st = new ThreadStart(ReadThreadFunction);
            m_ReadThread = new Thread(st);

            // The editor and start button stay disabled while logging runs, so neither the delay
            // nor the thread can be changed mid-run; the stop handler enables them again.
            m_DelayValue.Enabled = false;
            m_ExecuteButton.Enabled = false;

            // The delay is clamped to at least one second before being copied into the shared
            // field that the thread reads.
            if (m_DelayValue.Value < 1)
                m_DelayValue.Value = 1;
            s_Delay = m_DelayValue.Value;

            m_ReadThread.Start();
        }

        void m_StopButton_Click(object sender, EventArgs e)
        {
            m_DelayValue.Enabled = true;
            m_ExecuteButton.Enabled = true;

            // The flag ends the loop at its next check, and Abort also interrupts a thread that is
            // sleeping between passes.
            m_StopThread = true;
            if (m_ReadThread != null)
            {
                m_ReadThread.Abort();
                m_ReadThread = null;
            }
        }


        /// <summary>
        /// Each pass logs one row, then sleeps until the next target time.
        /// </summary>
        void ReadThreadFunction()
        {
            DateTime NextMeasure = DateTime.Now;

            while (!m_StopThread)
            {
                try
                {
                    ReadRegisters();

                    // wait for the next measure time
                    DateTime current = DateTime.Now;
                    TimeSpan span = new TimeSpan(0, 0, s_Delay);
                    // The target moves forward from the previous target rather than from now, so
                    // read time does not add drift. With a 60 s delay and a read taking 2 s, the
                    // thread sleeps about 58 s.
                    NextMeasure += span;

                    if (NextMeasure > current)
                    {
                        TimeSpan spanast = NextMeasure - current;
                        int pause = spanast.Milliseconds + spanast.Seconds * 1000 + spanast.Minutes * 1000 * 60 + spanast.Hours * 1000 * 60 * 60;
                        Thread.Sleep(pause);
                    }
                    else
                    {
                        // When a pass overran the interval, the schedule restarts from now and the
                        // next read follows at once without sleeping.
                        NextMeasure = DateTime.Now;
                    }

                }
                catch
                {
                    // A failed pass waits its interval as well, so the loop does not spin.
                    if (!m_StopThread)
                    {
                        NextMeasure = DateTime.Now;
                        Thread.Sleep(s_Delay * 1000);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one row array in which column 0 holds the date, column 1 the time and register i
        /// sits at column i + 2, then writes it at the current row index.
        /// </summary>
        void ReadRegisters()
        {
            int i;

            // write values in an excel array, and write the array at once, since it takes too much time to write single excel cells
            Object[,] oarray = new Object[1, m_ConfigurationBase.Registers.Count + 2];
            // Date and time come from one reading of the clock, so they agree at midnight.
            DateTime Now = System.DateTime.Now;
            oarray[0, 0] = Now.ToShortDateString();
            oarray[0, 1] = Now.ToLongTimeString();


            // read registers, and write it in the excel array
            for (i = 0; i < m_ConfigurationBase.Registers.Count; i++)
            {
                SSTConfigurationRegister reg = m_ConfigurationBase.Registers[i];
                int divider = reg.Divider;

                // Registers outside 0 to 2031 are skipped, leaving their cell empty. The request
                // starts at 49152 plus twice the address, so address 5 maps to 49162, and always
                // asks for two registers.
                if ((reg.Address >= 0) && (reg.Address < 2032))
                {
                    int address = 49152 + reg.Address * 2;
                    MCModbusMessageReadRegister readregister = new MCModbusMessageReadRegister(m_ErrorCollector);
                    readregister.RegisterStartAdress = address;
                    readregister.RegisterCount = 2;

                    MCModbusMessageReadRegisterAnswer answer = new MCModbusMessageReadRegisterAnswer(m_ErrorCollector);

                    // A failed read leaves only this column empty for this row; the later
                    // registers are still read.
                    if (!m_SensorProxy.ProcessTransparentDiagnosisMessage(readregister, answer, true))
                        continue;

                    int high = answer.MeasureValue(0);
                    int low = answer.MeasureValue(2);
                    // The two parts are combined into one 32-bit value: high 1 and low 2 give
                    // 65538, which divided by a divider of 10 gives 6553.8.
                    int value = (high << 16) + low;

                    double doublevalue = value;
                    doublevalue /= divider;

                    // In float mode the result computed above is discarded. The raw 32 bits are
                    // placed lowest byte first and read back as a single, and the divider only
                    // decides the number of decimals, e.g. 100 gives 2 digits.
                    if (m_ConfigurationBase.RegisterType == SSTConfigurationBase.T_RegisterType.Float)
                    {
                        // convert bitwise integer to float               
                        byte[] data = new byte[4];
                        data[3] = (byte)((value & 0xff000000) >> 24);
                        data[2] = (byte)((value & 0x00ff0000) >> 16);
                        data[1] = (byte)((value & 0x0000ff00) >> 8);
                        data[0] = (byte)((value & 0x000000ff));
                        doublevalue = BitConverter.ToSingle(data, 0);

                        // round value
                        doublevalue = Math.Round(doublevalue, (int)Math.Log10(divider));
                    }


                    // write value in excel array
                    oarray[0, i + 2] = doublevalue;
                }

            }

            // write excel array
            m_Worksheet.SetCellValues(1, m_RowIndex++, oarray);

            // Scrolls using the already incremented index, so after writing row 5 the call targets
            // row 7.
            m_Workbook.ScrollRow(m_Worksheet, m_RowIndex+1);
        }


    }
}
