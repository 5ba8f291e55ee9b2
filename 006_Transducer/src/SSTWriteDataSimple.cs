/*
 * A control that polls the configured registers from a sensor at a fixed interval and appends one
 * delimited row per pass to DefaultFile. The constructor overwrites DefaultFile with a three-line
 * header built from the configuration plus a blank line, then opens it in an external editor.
 * Start checks the connection and the register count, then runs ReadThreadFunction on a new
 * thread. That thread calls ReadRegisters every interval until Stop or Cleanup sets m_StopThread.
 * The delay lives in a static field, so the last value used becomes the default for the next
 * instance.
 */
using System;
using System.Windows.Forms;
using System.IO;
using BasicControls;
using BasicData;
using BasicInterfaces;
using ErrorCollector;
using System.Threading;
using System.Globalization;

namespace Transducer
{
	class SSTWriteDataSimple : BCBasicUserControl
	{
		/// <summary>
		/// Seconds between passes; written on the UI thread by Start and read by the polling
		/// thread.
		/// </summary>
		static int s_Delay = 60;
		
		SSTSensorProxy m_SensorProxy;
		IECCollector m_ErrorCollector;
		BCIntegerEditor m_DelayValue;
		BCButton m_ExecuteButton;
		BCButton m_StopButton;
		BCButton m_ReadcsvButton;

		SSTConfigurationBase m_ConfigurationBase;
		/// <summary>
		/// Start clears it, and Stop and Cleanup set it; the read loop checks it before each pass.
		/// </summary>
		bool m_StopThread = false;

		BDExcel m_Excel;
		BDWorkbook m_Workbook;
		BDWorksheet m_Worksheet;

		int m_RowIndex = 5;

		Thread m_ReadThread;
		string m_Delimiter;
		/// <summary>
		/// A copy of the current culture with its decimal separator replaced by the preference, so
		/// ReadRegisters can write numbers whose decimal point differs from the column delimiter.
		/// </summary>
		CultureInfo m_CurrentCulture;
		public string DefaultFile = "default.csv";
		public System.Diagnostics.Process DefaultProcess;

		public SSTWriteDataSimple(IECCollector ErrorCollector, SSTSensorProxy SensorProxy, SSTConfigurationBase ConfigurationBase)
		{
			m_ErrorCollector = ErrorCollector;
			m_SensorProxy = SensorProxy;

			m_ConfigurationBase = ConfigurationBase;

			// Read once at construction, so the header and every data row use the same delimiter.
			m_Delimiter = SSTSystem.TheSystem.Preferences.Delimiter;

			Init();

			
			// Any exception while building the header, writing the file or starting the editor is
			// caught and ignored, and the control is still created.
			try
			{
				//Get the regional characteristics of the current culture.
				m_CurrentCulture = new CultureInfo(CultureInfo.CurrentCulture.Name, true);

				//For reading purpose (allow the generation of the right comma-separate values file).
				m_CurrentCulture.NumberFormat.NumberDecimalSeparator = SSTSystem.TheSystem.Preferences.DecimalPoint;
				//comma-separate values file preparation

				System.Text.StringBuilder csvRow = new System.Text.StringBuilder();
				System.Text.StringBuilder csvRow2 = new System.Text.StringBuilder();
				System.Text.StringBuilder csvRow3 = new System.Text.StringBuilder();
				// HEADER
				csvRow.Append("Date" + m_Delimiter + "Time" + m_Delimiter);
				// The second and third header rows begin with two blank cells so their columns
				// line up under Date and Time.
				csvRow2.Append(" " + m_Delimiter + " " + m_Delimiter);
				csvRow3.Append(" " + m_Delimiter + " " + m_Delimiter);
				// add the registers that are to be read
				for (int iRegister = 0; iRegister < m_ConfigurationBase.Registers.Count; iRegister++)
				{
					// Registers refer to devices by ID; an unknown ID gives -1 and leaves the
					// device name cell empty.
					int DeviceIndex = m_ConfigurationBase.GetDeviceIndex(m_ConfigurationBase.Registers[iRegister].Device);
					string DeviceName = "";
					if (DeviceIndex >= 0)
					{
						DeviceName = m_ConfigurationBase.Devices[DeviceIndex].Name;
					}
					String Qi = m_ConfigurationBase.Registers[iRegister].Get_Quantity_Identifier();
					String Vi = m_ConfigurationBase.Registers[iRegister].Get_Value_or_Type_Identifier();

					csvRow.Append(string.Format("{0}", DeviceName)
						+ m_Delimiter);
					csvRow2.Append(string.Format("{0} [{1}]", Qi, m_ConfigurationBase.Registers[iRegister].Unit) + m_Delimiter);
					csvRow3.Append(string.Format("{0}", Vi) + m_Delimiter);
				}
				csvRow.Append(Environment.NewLine);
				csvRow2.Append(Environment.NewLine);
				csvRow3.Append(Environment.NewLine);
				// Opened without append, so any existing DefaultFile is replaced and each new
				// control starts a fresh log.
				using (StreamWriter file = new StreamWriter(DefaultFile))
				{
					file.Write(csvRow.ToString());
					file.Write(csvRow2.ToString());
					file.Write(csvRow3.ToString());
					// The blank line separates the header from the data rows that ReadRegisters
					// appends.
					file.Write(Environment.NewLine);
				}
				// The editor is started once the header is written, so it shows the fresh file.
				DefaultProcess = System.Diagnostics.Process.Start("notepad.exe", DefaultFile);
			}
			catch { }

		}

		void Init()
		{
			int y = 0;

			// The editor starts with the static s_Delay, which is 60 on first use.
			m_DelayValue = new BCIntegerEditor(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.DELAY), s_Delay);
			m_DelayValue.Location = BCConstants.GetLocation(0, y);
			Controls.Add(m_DelayValue);

			y++;

			m_ExecuteButton = new BCButton();
			m_ExecuteButton.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.START);
			m_ExecuteButton.Location = BCConstants.GetLocation(5, y);
			m_ExecuteButton.Click +=new EventHandler(m_ExecuteButton_Click);

			Controls.Add(m_ExecuteButton);

			m_ReadcsvButton = new BCButton();
			m_ReadcsvButton.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.OPENFILE);
			m_ReadcsvButton.Location = BCConstants.GetLocation(8, y);
			m_ReadcsvButton.Click += new EventHandler(m_ReadcsvButton_Click);
			m_ReadcsvButton.Enabled = true;
			Controls.Add(m_ReadcsvButton);

			y++;

			m_StopButton = new BCButton();
			m_StopButton.Text = SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.STOP);
			m_StopButton.Location = BCConstants.GetLocation(5, y);
			m_StopButton.Click += new EventHandler(m_StopButton_Click);
			// Stop is only enabled while polling runs; Start and Stop toggle the three controls in
			// opposite directions.
			m_StopButton.Enabled = false;
			Controls.Add(m_StopButton);
		}

		public void Cleanup()
		{
			m_StopThread = true;

			if (m_ReadThread != null)
			{
				m_ReadThread.Abort();
			}
			System.Threading.Thread.Sleep(1000);

			try
			{
				m_Excel.RelaseObjects();
			}
			catch { }
		}

		#region Event processing

		void m_ExecuteButton_Click(object sender, EventArgs e)
		{
			// Polling requires the Application connection type; otherwise an error is shown and no
			// thread starts.
			if (m_SensorProxy.ConnectionAvailable != SSTSensorProxy.T_ConnectionType.Application)
			{
				MessageBox.Show(BCUserTextManager.UserTextManager.GetText((int)SSTUserTextManager.ID.CONF_CONNECTION_ERROR), SSTUserTextManager.UserText.GetText(GlobalTextID.ERROR));
				return;
			}
			if (m_ConfigurationBase.Registers.Count == 0)
			{
				MessageBox.Show(BCUserTextManager.UserTextManager.GetText((int)SSTUserTextManager.ID.NOCONFIGREGISTERS), SSTUserTextManager.UserText.GetText(GlobalTextID.ERROR));
				return;
			}


			try
			{
				// Closes the editor window showing the file before logging begins; any failure
				// here is ignored.
				DefaultProcess.CloseMainWindow();
			}
			catch { }

			m_StopThread = false;

			ThreadStart ThreadStart = new ThreadStart(ReadThreadFunction);
			m_ReadThread = new Thread(ThreadStart);
			m_DelayValue.Enabled = false;
			m_ExecuteButton.Enabled = false;
			m_StopButton.Enabled = true;
			// Clamps the delay to at least 1 second, e.g. 0 becomes 1, so each pass adds a nonzero
			// interval.
			if (m_DelayValue.Value < 1)
			{
				m_DelayValue.Value = 1;
			}
			// Set before the thread starts, so the first pass already uses the new delay.
			s_Delay = m_DelayValue.Value;

			

			m_ReadThread.Start();
		}
		void m_ReadcsvButton_Click(object sender, EventArgs e)
		{
			// Reopens the log in the editor and keeps this process, so Start can close its window.
			DefaultProcess = System.Diagnostics.Process.Start("notepad.exe", DefaultFile);
		}
		void m_StopButton_Click(object sender, EventArgs e)
		{
			m_DelayValue.Enabled = true;
			m_ExecuteButton.Enabled = true;
			m_StopButton.Enabled = false;
			m_StopThread = true;
			if (m_ReadThread != null)
			{
				m_ReadThread.Abort();
				m_ReadThread = null;
			}
			// Starts the stored process again from its start information, showing the rows logged
			// so far.
			DefaultProcess.Start();
		}
		#endregion

		void ReadThreadFunction()
		{
			// trigger is the scheduled time of each pass; advancing it by the interval, rather
			// than measuring from the end of a read, keeps a fixed rate.
			DateTime trigger = DateTime.Now;
			while (!m_StopThread)
			{
				try
				{
					// write new Data to Clap to file
					ReadRegisters();

					DateTime now = DateTime.Now;
					TimeSpan interval = new TimeSpan(0, 0, s_Delay);
					trigger += interval;
					if (trigger > now)
					{
						TimeSpan timeToNextTrigger = trigger - now;
						// Converts the remaining span to milliseconds; e.g. delay 60 with a read
						// that took 3 s leaves 57 s, giving 57000.
						int sleepTime = timeToNextTrigger.Milliseconds + timeToNextTrigger.Seconds * 1000 + timeToNextTrigger.Minutes * 1000 * 60 + timeToNextTrigger.Hours * 1000 * 60 * 60;
						System.Threading.Thread.Sleep(sleepTime); // reading might take time
					}
					else // fall back to standard behaviour
					{
						// When a read overran its slot, the schedule restarts from now and the
						// next pass follows at once.
						trigger = DateTime.Now;
					}
				}
				catch
				{
					// A failed pass waits its interval as well, so the loop does not spin.
					if (!m_StopThread)
					{
						trigger = DateTime.Now;
						// After a failure, the loop waits a full s_Delay seconds before trying
						// again.
						System.Threading.Thread.Sleep(s_Delay * 1000);
					}
				}
			}
		}

		/// <summary>
		/// Builds one row of date, time and one cell per register in configuration order, then
		/// appends it to DefaultFile.
		/// </summary>
		void ReadRegisters()
		{
			System.Text.StringBuilder FileData = new System.Text.StringBuilder();
			FileData.Append(string.Format("{0}", DateTime.Now.ToShortDateString())
				+ m_Delimiter + string.Format("{0}", DateTime.Now.ToLongTimeString())
				+ m_Delimiter);
				
			for (int iRegister = 0; iRegister < m_ConfigurationBase.Registers.Count; iRegister++)
			{
				SSTConfigurationRegister Reg = m_ConfigurationBase.Registers[iRegister];
				int divider = Reg.Divider;
				// Only addresses from 0 to 2031 are polled; other registers write an empty column,
				// so later values stay under their header.
				if ((Reg.Address >= 0) && (Reg.Address < 2048-16))
				{
					// Each register index maps to two words starting at 0xC000; e.g. Address 5
					// gives 0xC000 + 10 = 0xC00A.
					int RegisterAddress = 0xC000 + Reg.Address * 2;

					ModbusCommunication.MCModbusMessageReadRegister RegisterQuery = new ModbusCommunication.MCModbusMessageReadRegister(m_ErrorCollector);
					RegisterQuery.RegisterStartAdress = RegisterAddress;
					RegisterQuery.RegisterCount = 2;

					ModbusCommunication.MCModbusMessageReadRegisterAnswer RegisterQueryAnswer = new ModbusCommunication.MCModbusMessageReadRegisterAnswer(m_ErrorCollector);
					if (!m_SensorProxy.ProcessTransparentDiagnosisMessage(RegisterQuery, RegisterQueryAnswer, true))
					{
						// A failed query leaves its column empty, and the later registers are
						// still read.
						FileData.Append(m_Delimiter);
						continue;
					}

					// the query is ok
					int upper = RegisterQueryAnswer.MeasureValue(0);
					int lower = RegisterQueryAnswer.MeasureValue(2);

					// The upper word goes into the high 16 bits; e.g. upper 1 and lower 2 give
					// 65538, and with divider 10 the Integer type writes 6553.8.
					int completeRegister = (upper << 16) + lower;
					double value = completeRegister;
					value /= divider;
					
					// In Float mode, the divided value above is replaced: the 32 bits are read as
					// a single and then rounded to log10(divider) decimals, e.g. divider 100 gives
					// 2 places and divider 1 gives 0.
					if (m_ConfigurationBase.RegisterType == SSTConfigurationBase.T_RegisterType.Float)
					{
						byte[] bytes = new byte[4];
						
						// Fills the array least significant byte first, which
						// BitConverter.ToSingle reads back as the same bit pattern on a
						// little-endian machine.
						bytes[3] = (byte)((completeRegister & 0xFF000000) >> 24);
						bytes[2] = (byte)((completeRegister & 0x00FF0000) >> 16);
						bytes[1] = (byte)((completeRegister & 0x0000FF00) >> 8);
						bytes[0] = (byte)((completeRegister & 0x000000FF));

						value = System.BitConverter.ToSingle(bytes, 0);
						value = Math.Round(value, (int)Math.Log10(divider));
					}
					// Uses the preference decimal separator set up in the constructor.
					string valueString = value.ToString(m_CurrentCulture.NumberFormat);

					FileData.Append(valueString + m_Delimiter);
				}
				else
				{
					FileData.Append(m_Delimiter);
				}
			}
			FileData.Append(Environment.NewLine);
			// AppendText creates the file if it is missing, and otherwise adds the row after the
			// existing content.
			using (StreamWriter w = File.AppendText(DefaultFile))
			{
				w.Write(FileData.ToString());
			}
		}
		
	}
}
