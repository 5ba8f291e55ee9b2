/*
 * Periodically reads the configured sensor registers over Modbus on a background thread and
 * appends one timestamped row per pass to an Excel worksheet. The constructor builds the controls,
 * creates the Excel application, workbook and first worksheet, and writes three header rows:
 * device and function, unit, and source. Start checks the connection, worksheet and register list,
 * clamps the delay and launches ReadThreadFunction. That loop calls ReadRegisters once per
 * interval until m_StopThread is set by Stop or Cleanup, which also abort the thread. The delay is
 * static, so its value carries over to later instances of the control.
 */
using System;
using System.Windows.Forms;
using BasicControls;
using ErrorCollector;
using ModbusCommunication;
using BasicData;
using BasicInterfaces;




namespace Transducer
    {
    /// <summary>
    /// Periodic reading of registers into a worksheet
    /// </summary>
    internal class SSTWriteData : BCBasicUserControl
        {
        /// <summary>
        /// Sensor proxy
        /// </summary>
        private SSTSensorProxy m_SensorProxy;

        /// <summary>
        /// ErrorCollector
        /// </summary>
        private IECCollector m_ErrorCollector;

        /// <summary>
        /// Delay
        /// </summary>
        private BCIntegerEditor m_DelayValue;

        /// <summary>
        /// Start
        /// </summary>
        private BCButton m_ExecuteButton;

        /// <summary>
        /// Stop
        /// </summary>
        private BCButton m_StopButton;


        /// <summary>
        /// Reference to base config
        /// </summary>
        private SSTConfigurationBase m_ConfigurationBase;

        /// <summary>
        /// Thread stop
        /// </summary>
        private bool m_StopThread;

        /// <summary>
        /// Excel
        /// </summary>
        private BDExcel m_Excel;

        /// <summary>
        /// Workbook
        /// </summary>
        private BDWorkbook m_Workbook;

        /// <summary>
        /// Worksheet
        /// </summary>
        private BDWorksheet m_Worksheet;


        /// <summary>
        /// Read thread
        /// </summary>
        private System.Threading.Thread m_ReadThread;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ErrorCollector">Error Collector</param>
        /// <param name="SensorProxy">Sensor proxy</param>
        /// <param name="ConfigurationBase">Configuration</param>
        public SSTWriteData(IECCollector ErrorCollector,
                            SSTSensorProxy SensorProxy,
                            SSTConfigurationBase ConfigurationBase
                            )
            {
            // Data rows start at row 5, below the three header rows and one empty row;
            // ReadRegisters advances this after each write.
            m_RowIndex = 5;

            m_ErrorCollector = ErrorCollector;
            m_SensorProxy = SensorProxy;
            m_ConfigurationBase = ConfigurationBase;
            // Controls are built before Excel is touched, so the panel still appears if Excel
            // setup fails below.
            Init();

            string Error = "";

            // Any exception here is swallowed. If it occurs before m_Worksheet is assigned, the
            // field stays null and the Start handler refuses to run.
            try
                {
                m_Excel = new BDExcel();
                m_Excel.CreateApplication(true, ref Error);
                m_Workbook = m_Excel.CreateWorkbook(ref Error);
                m_Worksheet = m_Workbook.GetCreateWorksheet(1, ref Error);

                // Header rows match the data rows in width: date, time, then one column per
                // register. For example, 3 registers give 5 columns.
                object[,] val0 = new object[1, m_ConfigurationBase.Registers.Count + 2];
                object[,] val1 = new object[1, m_ConfigurationBase.Registers.Count + 2];
                object[,] val2 = new object[1, m_ConfigurationBase.Registers.Count + 2];


                val0[0, 0] = "Date";
                val1[0, 0] = "";
                val2[0, 0] = "";


                val0[0, 1] = "Time";
                val1[0, 1] = "";
                val2[0, 1] = "";


                for (int i = 0; i < m_ConfigurationBase.Registers.Count; i++)
                    {
                    int dev = m_ConfigurationBase.Registers[i].Device;
                    // A register whose device is not found (negative index) gets an empty device
                    // name in its header.
                    int devIndex = m_ConfigurationBase.GetDeviceIndex(dev);
                    string devName = "";
                    if (devIndex >= 0)
                        devName = m_ConfigurationBase.Devices[devIndex].Name;


                    // The register's function enum value is turned into a text ID and then into
                    // localized text.
                    string funcName = BCUserTextManager.UserTextManager.GetText(BCEnumHelper.GetTextID(typeof(SSTConfigurationRegister.T_RegisterFunction), m_ConfigurationBase.Registers[i].Function));
                    val0[0, i + 2] = string.Format("{0} {1}", devName, funcName);
                    val1[0, i + 2] = m_ConfigurationBase.Registers[i].Unit;
                    string source = BCUserTextManager.UserTextManager.GetText(BCEnumHelper.GetTextID(typeof(SSTConfigurationRegister.T_Source), m_ConfigurationBase.Registers[i].Source));
                    val2[0, i + 2] = source;
                    }

                // The second argument is the row, so the three header arrays go to rows 1, 2 and
                // 3.
                m_Worksheet.SetCellValues(1, 1, val0);
                m_Worksheet.SetCellValues(1, 2, val1);
                m_Worksheet.SetCellValues(1, 3, val2);
                }
            catch
                {
                }
            }



        /// <summary>
        /// Row index
        /// </summary>
        private int m_RowIndex;

        /// <summary>
        /// Init
        /// </summary>
        private void Init()
            {
            // Places the controls on successive layout rows: delay editor on row 0, Start on row
            // 1, Stop on row 2.
            int RowIndex = 0;

            // Seeded from the static s_Delay, so the delay last used by any instance is shown
            // again.
            m_DelayValue = new BCIntegerEditor(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.DELAY), s_Delay);
            m_DelayValue.Location = BCConstants.GetLocation(0, RowIndex);
            this.Controls.Add(m_DelayValue);
            RowIndex++;

            m_ExecuteButton = new BCButton();
            m_ExecuteButton.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.START);
            m_ExecuteButton.Location = BCConstants.GetLocation(5, RowIndex);
            m_ExecuteButton.Click += new System.EventHandler(this.m_ExecuteButton_Click);
            this.Controls.Add(m_ExecuteButton);
            RowIndex++;


            m_StopButton = new BCButton();
            m_StopButton.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.STOP);
            m_StopButton.Location = BCConstants.GetLocation(5, RowIndex);
            m_StopButton.Click += new System.EventHandler(this.m_StopButton_Click);
            this.Controls.Add(m_StopButton);
            RowIndex++;
            }

        /// <summary>
        /// Should be called when gui should cleanup. Stops the read thread and releases the Excel objects.
        /// </summary>
        public void Cleanup()
            {
            // The flag ends the loop at its next check; Abort also interrupts a thread that is
            // asleep between reads.
            m_StopThread = true;
            if (m_ReadThread != null)
                m_ReadThread.Abort();                   // It should have exited already though
            // Gives the read thread a moment to end before the Excel objects it writes to are
            // released.
            System.Threading.Thread.Sleep(1000);
            try
                {
                // Failures are ignored, including the case where m_Excel is null because its
                // construction threw.
                m_Excel.RelaseObjects();
                }
            catch
                {
                }

            }


        void m_ExecuteButton_Click(object sender, System.EventArgs e)
            {
            // Three preconditions are checked in order, each showing its own error text: a sensor
            // connection, a worksheet, and at least one register.
            if (m_SensorProxy.ConnectionAvailable == SSTSensorProxy.T_Connection.None)
                {
                System.Windows.Forms.MessageBox.Show(BCUserTextManager.UserTextManager.GetText(134), SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                return;
                }


            if (m_Worksheet == null)
                {
                System.Windows.Forms.MessageBox.Show(BCUserTextManager.UserTextManager.GetText(104), SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                return;
                }


            if (m_ConfigurationBase.Registers.Count == 0)
                {
                System.Windows.Forms.MessageBox.Show(BCUserTextManager.UserTextManager.GetText(153), SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                return;
                }




            // Cleared before the thread starts so that an earlier Stop does not end the new loop
            // at once.
            m_StopThread = false;
            System.Threading.ThreadStart RefTreadFunction = new System.Threading.ThreadStart(ReadThreadFunction);
            m_ReadThread = new System.Threading.Thread(RefTreadFunction);


            // Delay and Start stay disabled while reading; only the Stop handler enables them
            // again.
            m_DelayValue.Enabled = false;
            m_ExecuteButton.Enabled = false;


            // The delay is clamped to at least one second, and the editor shows the clamped value.
            // For example, 0 becomes 1.
            if (m_DelayValue.Value < 1)
                m_DelayValue.Value = 1;
            // Stored in the static field that the thread reads on every pass.
            s_Delay = m_DelayValue.Value;

            m_ReadThread.Start();
            }


        /// <summary>
        /// Stop
        /// </summary>
        void m_StopButton_Click(object sender, System.EventArgs e)
            {
            m_DelayValue.Enabled = true;
            m_ExecuteButton.Enabled = true;
            // The flag is set before the abort, so the catch in the loop skips its wait; clearing
            // the reference makes a later Cleanup skip the abort.
            m_StopThread = true;
            if (m_ReadThread != null)
                {
                m_ReadThread.Abort();              // It should have exited already though
                m_ReadThread = null;
                }
            }






        /// <summary>
        /// Delay in seconds
        /// </summary>
        private static int s_Delay = 60;

        /// <summary>
        /// Thread
        /// </summary>
        private void ReadThreadFunction()
            {
            // Each deadline is the previous deadline plus the delay, not the time the read
            // finished, so read time does not drift the schedule. For example, with a 60 s delay
            // and a 2 s read, the thread sleeps 58 s.
            DateTime StartTime = DateTime.Now;
            while (!m_StopThread)
                {
                // Exceptions from reading or writing land in the catch below, and so does the
                // abort raised by Stop or Cleanup.
                try
                    {
                    ReadRegisters();

                    DateTime CurrentTime = DateTime.Now;
                    // The interval is rebuilt on every pass from the static s_Delay.
                    TimeSpan Interval = new TimeSpan(0, 0, s_Delay);
                    StartTime += Interval;

                    if (StartTime > CurrentTime)
                        {
                        TimeSpan waitTime = StartTime - CurrentTime;
                        // Adds the hour, minute, second and millisecond parts into one millisecond
                        // count. For example, 1 min 2.5 s gives 62500.
                        int Sleep = waitTime.Milliseconds + waitTime.Seconds * 1000 + waitTime.Minutes * 1000 * 60 + waitTime.Hours * 1000 * 60 * 60;
                        System.Threading.Thread.Sleep(Sleep);
                        }
                    else
                        {
                        // A pass that overran its slot does not try to catch up; the schedule
                        // restarts from now.
                        StartTime = DateTime.Now;
                        }
                    }
                catch
                    { 
                    // A failed pass waits its interval as well, so the loop does not spin.
                    if (!m_StopThread)
                        {
                        // After a failure the schedule restarts from the current time.
                        StartTime = DateTime.Now;
                        System.Threading.Thread.Sleep(s_Delay * 1000);
                        }
                    }
                }
            }

        /// <summary>
        /// Read Registers
        /// </summary>
        private void ReadRegisters()
            {
            // Column 0 holds the date and column 1 the time. Cells of registers that are skipped
            // or fail to read stay null and show as empty.
            object[,] val = new object[1, m_ConfigurationBase.Registers.Count + 2];
            val[0, 0] = DateTime.Now.ToShortDateString();
            val[0, 1] = DateTime.Now.ToLongTimeString();

            // Loop
            for (int i = 0; i < m_ConfigurationBase.Registers.Count; i++)
                {
                SSTConfigurationRegister Register = m_ConfigurationBase.Registers[i];

                // The divider scales the raw integer; in Float mode it only sets the number of
                // decimals.
                int fact = Register.Divider;
                // Only addresses 0 to 2031 are read; any other address leaves its cell empty.
                if (Register.Address >= 0 && Register.Address < 2032)
                    {
                    // Each configured register spans two consecutive 16-bit Modbus registers from
                    // base 49152. For example, address 3 reads 49158 and 49159.
                    int StartAdress = 49152 + Register.Address * 2;

                    // Get measured values
                    ModbusCommunication.MCModbusMessageReadRegister ModbusMessageReadMeasure = new ModbusCommunication.MCModbusMessageReadRegister(m_ErrorCollector);
                    ModbusMessageReadMeasure.RegisterStartAdress = StartAdress;
                    ModbusMessageReadMeasure.RegisterCount = 2;

                    ModbusCommunication.MCModbusMessageReadRegisterAnswer ModbusMessageReadMeasureAnswer = new ModbusCommunication.MCModbusMessageReadRegisterAnswer(m_ErrorCollector);
                    // A failed read leaves only this cell empty; the other registers are still read.
                    if (!m_SensorProxy.ProcessTransparentDiagnosisMessage(ModbusMessageReadMeasure, ModbusMessageReadMeasureAnswer, true))
                        continue;

                    // The two words are joined as high word then low word. For example, i1=1 and
                    // i2=500 give 66036, and a divider of 100 turns that into 660.36.
                    int i1 = ModbusMessageReadMeasureAnswer.MeasureValue(0);
                    int i2 = ModbusMessageReadMeasureAnswer.MeasureValue(2);
                    int i3 = (i1 << 16) + i2;
                    double d = i3;
                    d = d / fact;
                    // In Float mode the integer result is replaced: the same 32 bits are read as
                    // an IEEE single by BitConverter and rounded to log10(divider) decimals. For
                    // example, a divider of 1000 keeps 3 decimals and a divider of 1 keeps none.
                    if (m_ConfigurationBase.RegisterType == SSTConfigurationBase.T_RegisterType.Float)
                        {
                        byte[] arr = new byte[4];
                        arr[3] = (byte)((i3 & 0xff000000) >> 24);
                        arr[2] = (byte)((i3 & 0x00ff0000) >> 16);
                        arr[1] = (byte)((i3 & 0x0000ff00) >> 8);
                        arr[0] = (byte)((i3 & 0x000000ff));
                        d = BitConverter.ToSingle(arr, 0);
                        d = System.Math.Round(d, (int)System.Math.Log10(fact));
                        }
                    // Values are written as doubles in the register's column, offset by the two
                    // date and time columns.
                    val[0, i + 2] = d;
                    }
                }

            // Fill table
            m_Worksheet.SetCellValues(1, m_RowIndex++, val);
            }


        }
    }
