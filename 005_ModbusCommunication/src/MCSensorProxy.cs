/*
 * Drives a device over one transport chosen by the system configuration: serial Modbus or TCP. It
 * can run single diagnosis exchanges and load firmware into the base unit or into a sensor
 * addressed by ID. SetConfig must run before any call that talks to the device, because it stores
 * the configuration and picks the shared interface object every later request goes through. Each
 * load connects, brings the target into its loader, checks board type and firmware major version,
 * validates checksum and key, starts the upload, then streams the image in numbered blocks.
 * Failures raise ConnectionError or add warnings to the error collector, and most failures on the
 * sensor path first return the device to measuring mode.
 */
using System;
using System.Linq;
using ErrorCollector;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using System.Threading;
using System.IO.Ports;



namespace ModbusCommunication
{
    /// <summary>
    /// All methods share m_SensorInterface, m_SystemConfiguration and SensorID, and none of them
    /// takes a lock.
    /// </summary>
    public class MCSensorProxy
    {
        /// <summary>
        /// Receives the text from IDSTring: the Modbus ID or the IP address of the device that
        /// could not be reached.
        /// </summary>
        public delegate void ConnectionErrorHandler(string IDString);

        /// <summary>
        /// Raised only through ShowConnectionError; the diagnosis path skips it when SilentMode is
        /// set.
        /// </summary>
        public event ConnectionErrorHandler ConnectionError;

        /// <summary>
        /// Receives whole percent values up to 100 during a block download.
        /// </summary>
        public delegate void ProgressHandler(int Progress);

        /// <summary>
        /// Values only grow, because the offset only grows, and 100 is sent at most once per
        /// download; 0 is never sent, because LastProgress starts at 0.
        /// </summary>
        public event ProgressHandler UploadProgress;

        /// <summary>
        /// Every message object created here gets this collector in its constructor, and it also
        /// takes all warnings and log lines.
        /// </summary>
        protected IECCollector m_ErrorCollector = null;

        /// <summary>
        /// Null until SetConfig. ConnectToSensor reads the connection type, COM port, Modbus ID and
        /// IP address from it on each connect, so later changes to the object take effect at the
        /// next connect.
        /// </summary>
        private IMCSystemConfiguration m_SystemConfiguration = null;

        /// <summary>
        /// The interface every request goes through; SetConfig points it at one of the two cached
        /// objects below, and it stays null until a Modbus or TCP configuration is set.
        /// </summary>
        private MCTCPInterface m_SensorInterface = null;

        /// <summary>
        /// Created on first use and kept, so switching the configuration back to TCP reuses this
        /// object.
        /// </summary>
        private MCTCPInterface m_TCPSensor = null;

        /// <summary>
        /// Also an MCTCPInterface, built with the serial constructor; kept after first use like the
        /// TCP one.
        /// </summary>
        private MCTCPInterface m_SerialSensor = null;

        /// <summary>
        /// Address stamped into every sensor-side message. LoadNewSoftwareToSensor copies it from
        /// the Modbus ID; a direct DownloadDataToSensor call uses whatever was set last, 0 by
        /// default.
        /// </summary>
        private int m_SensorID = 0;

        private bool m_KeepLoaderConnection = false;

        //Konstruktoren--------------------------------------

        public MCSensorProxy(IECCollector ErrorCollector)
        {
            // Only the collector is stored; no device interface exists until SetConfig is called.
            m_ErrorCollector = ErrorCollector;
        }

        public void SetConfig(IMCSystemConfiguration SystemConfiguration)
        {
            m_SystemConfiguration = SystemConfiguration;

            // Selecting the interface right after storing the configuration keeps both in step; a
            // later call with another connection type switches the active interface without
            // disconnecting the previous one.
            SetSensorInterface();
        }

        private void ShowConnectionError()
        {
            // IDSTring reads the configuration, so this must not run before SetConfig.
            if (ConnectionError != null)
                ConnectionError(IDSTring);
        }

        private void SetSensorInterface()
        {
            // For any connection type other than Modbus or TCP nothing is created and the active
            // interface keeps its previous value.
            switch (m_SystemConfiguration.SensorConnection)
            {
                case T_MCSensorConnection.Modbus:

                    {
                        // Serial link at 115200 baud, one stop bit and even parity; the COM port
                        // given here is overwritten by ConnectToSensor before each connect.
                        if (m_SerialSensor == null)
                            m_SerialSensor = new MCTCPInterface(m_ErrorCollector,
                                                                    m_SystemConfiguration.COMPort,
                                                                    115200,
                                                                    StopBits.One,
                                                                    Parity.Even);

                        if (m_SensorInterface != m_SerialSensor)
                            m_SensorInterface = m_SerialSensor;
                    }
                    break;

                case T_MCSensorConnection.TCP:
                    {
                        // Built without a host; ConnectToSensor sets HostName from the configured
                        // IP address before every connect.
                        if (m_TCPSensor == null)
                            m_TCPSensor = new MCTCPInterface(m_ErrorCollector,
                                                                    MCTCPInterface.SSTInterfaceType.TCP);

                        if (m_SensorInterface != m_TCPSensor)
                            m_SensorInterface = m_TCPSensor;
                    }
                    break;
            }
        }

        public int SensorID
        {
            get
            {
                return m_SensorID;
            }
            set
            {
                m_SensorID = value;
            }
        }

        /// <summary>
        /// Gives the Modbus ID as text for serial links, the IP address for TCP, and an empty
        /// string for any other connection type.
        /// </summary>
        public string IDSTring
        {
            get
            {
                string IDString = "";

                switch (m_SystemConfiguration.SensorConnection)
                {
                    case T_MCSensorConnection.Modbus:
                        IDString = m_SystemConfiguration.ModbusID.ToString();
                        break;
                    case T_MCSensorConnection.TCP:
                        IDString = m_SystemConfiguration.IPAdresse;
                        break;
                }

                return IDString;
            }
        }

        /// <summary>
        /// Sends a set-operation-mode request and returns whether the final exchange succeeded.
        /// </summary>
        private bool SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode OperationMode)
        {
            MCModbusServiceMessageMeterSetOperationMode SwitchMessage = new MCModbusServiceMessageMeterSetOperationMode(m_ErrorCollector);

            SwitchMessage.OperationMode = OperationMode;

            MCModbusServiceMessageMeterAnswerOperationMode SwitchAnswerMessage = new MCModbusServiceMessageMeterAnswerOperationMode(m_ErrorCollector);

            bool Result = true;

            // The loop counts 3, 2, 1 with no early exit, so the request always goes out three
            // times; only the last result is kept, so a failure followed by a success still
            // returns true.
            for (int Size = 3; Size != 0; Size--)
            {

                Result = m_SensorInterface.CallSensor(SwitchMessage, SwitchAnswerMessage,
                                                       5000,
                                                       5000);
            }

            return Result;
        }

        /// <summary>
        /// Pushes the configured addressing into the interface and opens it. A failed open gets one
        /// Disconnect and one more Connect, and that second result is returned; connection types
        /// other than Modbus and TCP report true without connecting.
        /// </summary>
        private bool ConnectToSensor()
        {
            // Set for both transports; the TCP branch then overwrites it with 0, so over TCP the
            // interface ends up with ID 0.
            m_SensorInterface.ModbusID = m_SystemConfiguration.ModbusID;

            if (m_SystemConfiguration.SensorConnection == T_MCSensorConnection.Modbus)
            {
                m_SensorInterface.COMPort = m_SystemConfiguration.COMPort;

                if (!m_SensorInterface.Connect())
                {

                    // Only one retry is made, and its result is returned without a warning of its
                    // own.
                    m_SensorInterface.Disconnect();
                    return m_SensorInterface.Connect();
                }

                return true;
            }

            if (m_SystemConfiguration.SensorConnection == T_MCSensorConnection.TCP)
            {
                {
                    m_SensorInterface.HostName = m_SystemConfiguration.IPAdresse;
                    m_SensorInterface.ModbusID = 0;

                    if (!m_SensorInterface.Connect())
                    {

                        m_SensorInterface.Disconnect();
                        return m_SensorInterface.Connect();
                    }

                    return true;

                }
            }

            return true;
        }

        /// <summary>
        /// Returns true whatever Disconnect does.
        /// </summary>
        private bool DisconnectFromSensor()
        {
            m_SensorInterface.Disconnect();

            m_KeepLoaderConnection = false;
            return true;
        }

        /// <summary>
        /// Runs one request/answer exchange, connecting first. SilentMode suppresses the
        /// ConnectionError event on both failure paths, while the return value still reports the
        /// failure; DownloadDataToSensor uses it silently for the flash-protection request.
        /// </summary>
        public bool ProcessTransparentDiagnosisMessage(MCModbusMessage SendMessage, MCModbusMessage ReceiveMessage, bool SilentMode)
        {
            if (!ConnectToSensor())
            {
                if (!SilentMode)
                    ShowConnectionError();

                return false;
            }

            if (!m_SensorInterface.CallSensor(SendMessage, ReceiveMessage,
                                        5000,
                                        5000))
            {
                if (!SilentMode)
                    ShowConnectionError();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads a firmware image into the base unit and returns false on any failure. The
        /// board-mismatch, outdated-firmware, validation and status-2 failures also send a
        /// switch-application request before returning; the other failures return at once.
        /// VersionElements needs at least three entries, or indexing it throws.
        /// </summary>
        public bool LoadNewSoftwareToBase(int BoardType,
                                      uint CheckSum, uint SoftwareKey, uint[] VersionElements,
                                      byte[] Data, uint Startaddress, uint Endaddress)
        {
            if (!ConnectToSensor())
            {
                ShowConnectionError();
                return false;
            }

            //begin of connect to loader
            string LoaderVersionSting = "";
            // Up to five attempts. ConnectToLoader returns false after asking a running
            // application to switch, so a later attempt can find the loader.
            int Repeats = 5;
            bool LoaderConnected = false;

            while (Repeats > 0)
            {
                Repeats--;

                LoaderConnected = ConnectToLoader(out LoaderVersionSting);

                // Setting Repeats to 0 ends the loop at once on success.
                if (LoaderConnected)
                    Repeats = 0;
            }

            if (!LoaderConnected)
            {
                m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Error accessing loader of base")));
                return false;
            }



            //Check Type
            MCModbusServiceMessageMeterGetBoardInfo GetBoardMessage = new MCModbusServiceMessageMeterGetBoardInfo(m_ErrorCollector);
            // Board info is read only after the loop above reached the loader.
            MCModbusServiceMessageMeterAnswerBoardInfo BoardMessage = new MCModbusServiceMessageMeterAnswerBoardInfo(m_ErrorCollector);

            if (!m_SensorInterface.CallSensor(GetBoardMessage, BoardMessage,
                                                    5000,
                                                    5000))
            {
                ShowConnectionError();
                return false;
            }

            // On a mismatch the device is asked to switch application type. No answer object is
            // passed, and the outcome of that call does not change the false result.
            if (BoardMessage.BoardType != BoardType)
            {
                m_ErrorCollector.AddWarning(String.Format("Board type in file ({0}) is different to board type ({1})", BoardType, BoardMessage.BoardType));

                MCModbusServiceMessageMeterSwitchApplicationType
                    SwitchApplicationMessage = new MCModbusServiceMessageMeterSwitchApplicationType(m_ErrorCollector);

                m_SensorInterface.CallSensor(SwitchApplicationMessage, null,
                                                5000,
                                                5000);
                return false;
            }

            //Check Version
            MCModbusServiceMessageMeterGetFirmwareVersion
                GetFirmwareVersionMessage = new MCModbusServiceMessageMeterGetFirmwareVersion(m_ErrorCollector);

            MCModbusServiceMessageMeterAnswerFirmwareVersion
                    FirmwareVersionMessage = new MCModbusServiceMessageMeterAnswerFirmwareVersion(m_ErrorCollector);

            if (!m_SensorInterface.CallSensor(GetFirmwareVersionMessage, FirmwareVersionMessage,
                                                5000,
                                                5000))
            {
                ShowConnectionError();
                return false;
            }

            string FirmwareVersion = FirmwareVersionMessage.GetVersion();

            // The version must have exactly three dot-separated parts; "2.1", for example, stops
            // here with a warning.
            string[] VersionSplit = FirmwareVersion.Split('.');
            if (VersionSplit.Length != 3)
            {
                m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Version attribute has wrong format ({0})", FirmwareVersionMessage.GetVersion())));
                return false;
            }

            UInt32[] FWVersionNumbers = new UInt32[3];

            for (int Index = 0; Index < 3; Index++)
            {
                // Leading letters are dropped and the rest must be a plain unsigned number, or
                // Convert.ToUInt32 throws. For example, "v2.10.3" gives 2, 10 and 3.
                string Number = Regex.Replace(VersionSplit[Index], @"^[a-zA-Z]*", "");
                FWVersionNumbers[Index] = Convert.ToUInt32(Number);
            }

            // Only the major number is compared: anything below 2 is rejected whatever the other
            // two numbers are.
            if (FWVersionNumbers[0] < 2)
            {
                MCModbusServiceMessageMeterSwitchApplicationType
                        SwitchApplicationMessage = new MCModbusServiceMessageMeterSwitchApplicationType(m_ErrorCollector);

                m_SensorInterface.CallSensor(SwitchApplicationMessage, null,
                                                    5000,
                                                    5000);
                m_ErrorCollector.AddWarning(String.Format("Firmware is outdated ({0}).", FirmwareVersionMessage.GetVersion()));

                return false;
            }



            string SoftwareVersion = MCModbusServiceMessage.CreateVersionString(VersionElements[0], VersionElements[1], VersionElements[2]);
            //End of check version

            //Repeat connnect
            LoaderVersionSting = "";
            // The loader connection is made again with the same five-attempt loop before
            // validation starts.
            Repeats = 5;
            LoaderConnected = false;

            while (Repeats > 0)
            {
                Repeats--;

                LoaderConnected = ConnectToLoader(out LoaderVersionSting);

                if (LoaderConnected)
                    Repeats = 0;
            }

            if (!LoaderConnected)
            {
                m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Error accessing loader of base")));
                return false;
            }

            //Check CheckSum
            MCModbusServiceMessageMeterIsSoftwareValid CheckSumValidMessage = new MCModbusServiceMessageMeterIsSoftwareValid(MCModbusServiceMessageMeterLoader.T_ValidationType.CheckSum, (int)CheckSum, m_ErrorCollector);
            // CheckSum and SoftwareKey are cast to int for the message; in the default unchecked
            // context values above int.MaxValue keep their bit pattern and become negative.
            MCModbusServiceMessageMeterSoftwareValid CheckResultMessage = new MCModbusServiceMessageMeterSoftwareValid(m_ErrorCollector);

            // Only a failed exchange stops the load here; the device is then sent a
            // switch-application request before false is returned.
            if (!m_SensorInterface.CallSensor(CheckSumValidMessage, CheckResultMessage,
                                                5000,
                                                5000))
            {
                ShowConnectionError();

                MCModbusServiceMessageMeterSwitchApplicationType
                        SwitchApplicationMessage = new MCModbusServiceMessageMeterSwitchApplicationType(m_ErrorCollector);

                m_SensorInterface.CallSensor(SwitchApplicationMessage, null,
                                                    5000,
                                                    5000);
                return false;
            }

            //Check Key
            CheckSumValidMessage = new MCModbusServiceMessageMeterIsSoftwareValid(MCModbusServiceMessageMeterLoader.T_ValidationType.SoftwareKey, (int)SoftwareKey, m_ErrorCollector);
            CheckResultMessage = new MCModbusServiceMessageMeterSoftwareValid(m_ErrorCollector);

            // The key check follows the same rule as the checksum check above.
            if (!m_SensorInterface.CallSensor(CheckSumValidMessage, CheckResultMessage,
                                                5000,
                                                5000))
            {
                ShowConnectionError();

                MCModbusServiceMessageMeterSwitchApplicationType
                        SwitchApplicationMessage = new MCModbusServiceMessageMeterSwitchApplicationType(m_ErrorCollector);

                m_SensorInterface.CallSensor(SwitchApplicationMessage, null,
                                                    5000,
                                                    5000);
                return false;
            }

            //Start new program
            MCModbusServiceMessageMeterStartSoftwareUpload StartUploadMessage = new MCModbusServiceMessageMeterStartSoftwareUpload(m_ErrorCollector);
            // The base start request carries the image's address range; no version numbers are
            // sent on this path.
            StartUploadMessage.Startaddress = Startaddress;
            StartUploadMessage.Endaddress = Endaddress;
            MCModbusServiceMessageMeterAnswerSoftwareUpload ResultMessage = new MCModbusServiceMessageMeterAnswerSoftwareUpload(m_ErrorCollector);

            if (!m_SensorInterface.CallSensor(StartUploadMessage, ResultMessage,
                                                    5000,
                                                    5000))
            {
                ShowConnectionError();
                return false;
            }

            // Status 1 ends the load with a warning only, status 2 also sends a switch-application
            // request, and any other value goes on to the data transfer.
            if (ResultMessage.Status == 1)
            {
                m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received error flag from realtime software when starting download")));
                return false;
            }

            if (ResultMessage.Status == 2)
            {
                MCModbusServiceMessageMeterSwitchApplicationType
                        SwitchApplicationMessage = new MCModbusServiceMessageMeterSwitchApplicationType(m_ErrorCollector);

                m_SensorInterface.CallSensor(SwitchApplicationMessage, null,
                                                    5000,
                                                    5000);
                m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Software is not valid for this device.")));
                return false;
            }


            // Passed below as the DataSize argument of DownloadDataToBase: 150 for Modbus, 250 for
            // TCP, and 0 for any other connection type.
            int MeterType = 0;

            switch (m_SystemConfiguration.SensorConnection)
            {
                case T_MCSensorConnection.Modbus:
                    MeterType = 150;
                    break;

                case T_MCSensorConnection.TCP:
                    MeterType = 250;
                    break;
            }

            //Send Data
            if (!DownloadDataToBase(Data, true, false, MeterType))
            {
                // DownloadDataToBase switches to measuring mode itself when an answer fails or
                // carries an error flag, but not when the data runs out without a finish flag;
                // this call covers both cases.
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received no fininsh flag from realtime software at end of data")));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads a firmware image into one sensor addressed by the configured Modbus ID. The device
        /// is put into update mode first; from the loader connection on, each failure switches it
        /// back to measuring mode before returning false. VersionElements needs at least three
        /// entries.
        /// </summary>
        public bool LoadNewSoftwareToSensor(int BoardType,
                                            uint CheckSum, uint SoftwareKey, uint[] VersionElements,
                                            byte[] Data)
        {
            string IDString = "";

            switch (m_SystemConfiguration.SensorConnection)
            {
                case T_MCSensorConnection.Modbus:
                    IDString = String.Format("{0}", m_SystemConfiguration.ModbusID.ToString());
                    break;

                case T_MCSensorConnection.TCP:
                    IDString = String.Format("{0}", m_SystemConfiguration.IPAdresse);
                    break;
            }

            // Overwrites any SensorID the caller set before, so this load always addresses the
            // configured Modbus ID.
            SensorID = m_SystemConfiguration.ModbusID;

            if (!ConnectToSensor())
            {
                ShowConnectionError();
                return false;
            }

            // Failing here returns without restoring measuring mode; the result reflects only the
            // last of the three mode requests.
            if (!SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeUpdate))
            {
                ShowConnectionError();
                return false;
            }

            // end of switching to basedesign

            //begin of connect to loader
            string LoaderVersionSting = "";
            int Repeats = 5;
            bool LoaderConnected = false;

            MCModbusServiceMessageSensorReset ResetMessage = null;

            // Each attempt resets the sensor, waits one second, then checks whether its loader
            // answers, so up to five resets are sent.
            while (Repeats > 0)
            {
                Repeats--;

                ResetMessage = new MCModbusServiceMessageSensorReset(m_ErrorCollector);
                ResetMessage.SensorID = SensorID;
                m_SensorInterface.CallSensor(ResetMessage, null,
                                             5000,
                                             5000);

                // This wait, like every Sleep here, blocks the calling thread.
                Thread.Sleep(1000);

                LoaderConnected = ConnectToSensorLoader(SensorID, out LoaderVersionSting);

                if (LoaderConnected)
                    Repeats = 0;
            }

            // Five failed attempts put the device back into measuring mode before returning.
            if (!LoaderConnected)
            {
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                return false;
            }

            // From here on every sensor message gets SensorID set before it is sent.
            MCModbusServiceMessageSensorGetBoardInfo GetBoardMessage = new MCModbusServiceMessageSensorGetBoardInfo(m_ErrorCollector);
            GetBoardMessage.SensorID = SensorID;
            MCModbusServiceMessageSensorAnswerBoardInfo BoardMessage = new MCModbusServiceMessageSensorAnswerBoardInfo(m_ErrorCollector);

            if (!m_SensorInterface.CallSensor(GetBoardMessage, BoardMessage,
                                    5000,
                                    5000))
            {
                ShowConnectionError();
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                return false;
            }

            // A board mismatch sends a sensor switch-application request, restores measuring mode
            // and adds a warning, in that order.
            if (BoardMessage.BoardType != BoardType)
            {
                MCModbusServiceMessageSensorSwitchApplicationType
                SwitchApplicationMessage = new MCModbusServiceMessageSensorSwitchApplicationType(m_ErrorCollector);
                SwitchApplicationMessage.SensorID = SensorID;

                m_SensorInterface.CallSensor(SwitchApplicationMessage, null,
                                                    5000,
                                                    5000);

                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                m_ErrorCollector.AddWarning(String.Format("Board type in file ({0}) is different to board type ({1})", BoardType, BoardMessage.BoardType));

                return false;
            }

            //Check Version
            MCModbusServiceMessageSensorGetFirmwareVersion
                GetFirmwareVersionMessage = new MCModbusServiceMessageSensorGetFirmwareVersion(m_ErrorCollector);

            GetFirmwareVersionMessage.SensorID = SensorID;

            MCModbusServiceMessageSensorAnswerFirmwareVersion
                    FirmwareVersionMessage = new MCModbusServiceMessageSensorAnswerFirmwareVersion(m_ErrorCollector);

            if (!m_SensorInterface.CallSensor(GetFirmwareVersionMessage, FirmwareVersionMessage,
                                                5000,
                                                5000))
            {
                ShowConnectionError();
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                return false;
            }

            string FirmwareVersion = FirmwareVersionMessage.GetVersion();

            string[] VersionSplit = FirmwareVersion.Split('.');
            // Same three-part version rule as on the base path, with measuring mode restored on
            // failure.
            if (VersionSplit.Length != 3)
            {
                m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Version attribute has wrong format ({0})", FirmwareVersionMessage.GetVersion())));
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                return false;
            }

            UInt32[] FWVersionNumbers = new UInt32[3];

            for (int Index = 0; Index < 3; Index++)
            {
                string Number = Regex.Replace(VersionSplit[Index], @"^[a-zA-Z]*", "");
                FWVersionNumbers[Index] = Convert.ToUInt32(Number);
            }

            // A sensor firmware below major version 2 is switched back to its application and
            // rejected.
            if (FWVersionNumbers[0] < 2)
            {
                MCModbusServiceMessageSensorSwitchApplicationType
                        SwitchApplicationMessage = new MCModbusServiceMessageSensorSwitchApplicationType(m_ErrorCollector);
                SwitchApplicationMessage.SensorID = SensorID;

                m_SensorInterface.CallSensor(SwitchApplicationMessage, null,
                                                    5000,
                                                    5000);
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                m_ErrorCollector.AddWarning(String.Format("Firmware is outdated ({0}).", FirmwareVersionMessage.GetVersion()));

                return false;
            }


            string SoftwareVersion = MCModbusServiceMessage.CreateVersionString(VersionElements[0], VersionElements[1], VersionElements[2]);
            //End of check version


            //Repeat connnect
            ResetMessage = new MCModbusServiceMessageSensorReset(m_ErrorCollector);
            // A second reset and a one-second wait come before validation; unlike the base path,
            // the loader connection is not checked again afterwards.
            ResetMessage.SensorID = SensorID;
            m_SensorInterface.CallSensor(ResetMessage, null,
                                         5000,
                                         5000);
            Thread.Sleep(1000);


            //Check CheckSum
            MCModbusServiceMessageSensorIsSoftwareValid
                CheckSumValidMessage = new MCModbusServiceMessageSensorIsSoftwareValid(MCModbusServiceMessageSensorLoader.T_ValidationType.CheckSum, (int)CheckSum, m_ErrorCollector);
            CheckSumValidMessage.SensorID = SensorID;
            MCModbusServiceMessageSensorSoftwareValid CheckResultMessage = new MCModbusServiceMessageSensorSoftwareValid(m_ErrorCollector);

            // As on the base path, only a failed exchange aborts; here measuring mode is restored
            // instead of a switch-application request being sent.
            if (!m_SensorInterface.CallSensor(CheckSumValidMessage, CheckResultMessage,
                                                5000,
                                                5000))
            {
                ShowConnectionError();

                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                return false;
            }

            //Check Key
            CheckSumValidMessage = new MCModbusServiceMessageSensorIsSoftwareValid(MCModbusServiceMessageSensorLoader.T_ValidationType.SoftwareKey, (int)SoftwareKey, m_ErrorCollector);
            CheckSumValidMessage.SensorID = SensorID;
            CheckResultMessage = new MCModbusServiceMessageSensorSoftwareValid(m_ErrorCollector);

            if (!m_SensorInterface.CallSensor(CheckSumValidMessage, CheckResultMessage,
                                                5000,
                                                5000))
            {
                ShowConnectionError();

                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                return false;
            }

            //Start new program
            MCModbusServiceMessageSensorStartSoftwareUpload StartUploadMessage = new MCModbusServiceMessageSensorStartSoftwareUpload(m_ErrorCollector);
            StartUploadMessage.SensorID = SensorID;
            MCModbusServiceMessageSensorAnswerSoftwareUpload ResultMessage = new MCModbusServiceMessageSensorAnswerSoftwareUpload(m_ErrorCollector);

            // The sensor start request carries the three version numbers instead of an address
            // range.
            StartUploadMessage.SoftwareVersionFirstValue = VersionElements[0];
            StartUploadMessage.SoftwareVersionSecondValue = VersionElements[1];
            StartUploadMessage.SoftwareVersionThirdValue = VersionElements[2];

            if (!m_SensorInterface.CallSensor(StartUploadMessage, ResultMessage,
                                                    5000,
                                                    5000))
            {
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                ShowConnectionError();
                return false;
            }

            // Status 1 and 2 both restore measuring mode and end the load with a warning; other
            // values continue.
            if (ResultMessage.Status == 1)
            {
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received error flag from realtime software when starting download")));
                return false;
            }

            if (ResultMessage.Status == 2)
            {
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Software is not valid for this device.")));
                return false;
            }

            //Send Data
            if (!DownloadDataToSensor(Data))
            {
                // Every failure path in DownloadDataToSensor has already restored measuring mode
                // and shown a message box; this repeats the mode switch and adds a warning.
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received no fininsh flag from realtime software at end of data")));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Streams Data to the base loader in blocks cut by the upload message's SetCodeData, which
        /// returns the offset after the block. Each block carries a 6-bit sequence number and gets
        /// up to three attempts; in the answer, the top two bits are a flag and the low six bits
        /// echo a sequence number. Returns true only when flag 3 arrives; SwitchBase restores
        /// measuring mode on the answer-handling exits, and SilentMode suppresses the message
        /// boxes.
        /// </summary>
        public bool DownloadDataToBase(byte[] Data, bool SwitchBase, bool SilentMode = false, int DataSize = 7)
        {
            // Data must not be null, because its Length is read at once; empty Data skips the loop
            // and returns false.
            int Size = Data.Length;
            int Offset = 0;
            UInt32 SequeceIDBase = 0;

            // One message object is reused for every block, and DataSize is passed to its
            // constructor unchanged.
            MCModbusServiceMessageMeterSetUploadData SetUploadMessage = new MCModbusServiceMessageMeterSetUploadData(m_ErrorCollector, DataSize);
            MCModbusServiceMessageMeterAnswerUploadData AnswerUploadMessage = new MCModbusServiceMessageMeterAnswerUploadData(m_ErrorCollector);

            int LastProgress = 0;

            while (Offset < Size)
            {
                // The loop ends only through a return or when the offset returned here reaches
                // Size.
                Offset = SetUploadMessage.SetCodeData(Data, Offset);

                SetUploadMessage.SequenceID = SequeceIDBase;

                // A timeout, a retry request or an answer at or behind the current number each
                // uses one of the three attempts.
                int Repeat = 3;
                bool ValidCode = false;
                UInt32 Flag = 0;

                while (Repeat > 0 && !ValidCode)
                {
                    if (m_SensorInterface.CallSensor(SetUploadMessage, AnswerUploadMessage,
                                                        5000,
                                                        5000))
                    {
                        // Example: an answer of 0x85 gives flag (0x85 & 0xC0) >> 6 = 2 and echoed
                        // number 0x85 & 0x3F = 5. Flags 0, 1 and 3 accept the exchange at once and
                        // are handled after the loop.
                        Flag = (AnswerUploadMessage.SequenceID & 0xC0) >> 6;

                        if (Flag == 2)
                        {
                            // Flag 2 with the current number is a retry request, so the same block
                            // is sent again.
                            if ((AnswerUploadMessage.SequenceID & 0x3F) == SequeceIDBase)
                            {
                                m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received retry request for sequece id: {0}", (AnswerUploadMessage.SequenceID & 0x3F))));
                                Repeat--;

                                continue;
                            }

                            m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received wrong sequence ID ({0} instead of {1})", (AnswerUploadMessage.SequenceID & 0x3F), SequeceIDBase)));

                            // Delta is folded into -32..32 so the comparison works across the wrap
                            // from 63 to 0. Example: current 62 and answer 1 give 1 - 62 = -61,
                            // plus 64 = 3, so the device is ahead; current 1 and answer 62 give
                            // 61, minus 64 = -3, so it is behind.
                            int Delta = (int)(AnswerUploadMessage.SequenceID & 0x3F) - (int)SequeceIDBase;

                            if (Delta > 32)
                            {
                                Delta = Delta - 64;

                                m_ErrorCollector.AddWarning(new ECTextEntry("C1"));
                            }

                            else if (Delta < -32)
                            {
                                Delta = Delta + 64;
                                m_ErrorCollector.AddWarning(new ECTextEntry("C2"));
                            }

                            // A device that is not ahead of the current block makes the attempt be
                            // repeated, and costs one of the three attempts.
                            if (Delta <= 0)
                            {
                                Repeat--;
                                continue;
                            }

                            // An answer ahead of the current block is treated as flag 0, so the
                            // transfer moves on by exactly one block however far ahead the device
                            // reports.
                            ValidCode = true;
                            Flag = 0;


                            // The continue re-tests the loop condition, which now fails because
                            // ValidCode is true.
                            continue;
                        }

                        ValidCode = true;
                        break;
                    }
                    // Reached only when CallSensor failed, because every branch inside the if ends
                    // in continue or break.
                    m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received no answer to command")));
                    Repeat--;
                }

                // All three attempts are used up without an accepted answer.
                if (!ValidCode)
                {
                    if (SwitchBase)
                        SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                    m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Error during software download")));

                    // MessageBox.Show is modal and blocks this thread until the user closes it.
                    if (!SilentMode)
                        MessageBox.Show("Error loading software to sensor", "Warning");

                    return false;
                }


                switch (Flag)
                {
                    case 1:
                        if (SwitchBase)
                            SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                        m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received error flag from realtime software during download")));

                        if (!SilentMode)
                            MessageBox.Show("Error loading software to sensor", "Warning");

                        return false;
                    case 2:
                        if (SwitchBase)
                            SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                        m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received error flag from realtime software during download")));

                        if (!SilentMode)
                            MessageBox.Show("Error loading software to sensor", "Warning");

                        return false;
                    case 3:

                        // Progress is computed with integer division after each block and has not
                        // counted the last one yet, so 100 is reported here.
                        if ((LastProgress < 100) && (UploadProgress != null))
                            UploadProgress(100);

                        // The connection is closed and three seconds pass before the optional
                        // measuring-mode request, which goes through the same interface.
                        DisconnectFromSensor();
                        Thread.Sleep(3000);
                        if (SwitchBase)
                            SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                        return true;
                    case 0:
                        break;
                }

                // Integer percent: an Offset of 256 with a Size of 1000 gives 25. Offset * 100 is
                // int arithmetic and stays in range only while Offset is at most 21,474,836.
                int Progress = (Offset * 100) / Size;

                if (Progress != LastProgress)
                {
                    if (UploadProgress != null)
                        UploadProgress(Progress);

                    LastProgress = Progress;
                }

                // The number wraps from 63 to 0: 63 + 1 = 64, and 64 & 0x3F = 0.
                SequeceIDBase++;
                SequeceIDBase = SequeceIDBase & 0x3F;
            }

            // The data ran out without a finish flag; measuring mode is not restored here even
            // when SwitchBase is true.
            return false;
        }

        /// <summary>
        /// Uses the same block protocol as DownloadDataToBase with sensor-addressed messages, and
        /// has no silent option. Every failure restores measuring mode and shows a message box
        /// naming SensorID. On the finish flag it restores measuring mode, then requests flash
        /// protection and returns true whatever that request yields.
        /// </summary>
        public bool DownloadDataToSensor(byte[] Data)
        {
            int Offset = 0;
            int Size = Data.Length;
            UInt32 SequeceIDBase = 0;

            MCModbusServiceMessageSensorSetUploadData SetUploadMessage = new MCModbusServiceMessageSensorSetUploadData(m_ErrorCollector);
            MCModbusServiceMessageSensorAnswerUploadData AnswerUploadMessage = new MCModbusServiceMessageSensorAnswerUploadData(m_ErrorCollector);

            int LastProgress = 0;

            while (Offset < Size)
            {
                // SensorID is read again for each block, so it must be set before the call.
                SetUploadMessage.DataMessageSensorID = SensorID;
                SetUploadMessage.SequenceID = SequeceIDBase;
                Offset = SetUploadMessage.SetCodeData(Data, Offset);

                int Repeat = 3;
                bool ValidCode = false;
                UInt32 Flag = 0;

                while (Repeat > 0 && !ValidCode)
                {
                    if (m_SensorInterface.CallSensor(SetUploadMessage, AnswerUploadMessage,
                                                        5000,
                                                        5000))
                    {
                        // As in the base download: flag in the top two bits, echoed sequence
                        // number in the low six.
                        Flag = (AnswerUploadMessage.SequenceID & 0xC0) >> 6;

                        if (Flag == 2)
                        {
                            if ((AnswerUploadMessage.SequenceID & 0x3F) == SequeceIDBase)
                            {
                                m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received retry request for sequece id: {0}", (AnswerUploadMessage.SequenceID & 0x3F))));
                                Repeat--;

                                continue;
                            }

                            m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received wrong sequence ID ({0} instead of {1})", (AnswerUploadMessage.SequenceID & 0x3F), SequeceIDBase)));

                            // Folded as in the base download: current 0 and answer 40 give 40 >
                            // 32, so 40 - 64 = -24, a device behind, and the block is resent.
                            int Delta = (int)(AnswerUploadMessage.SequenceID & 0x3F) - (int)SequeceIDBase;

                            if (Delta > 32)
                            {
                                Delta = Delta - 64;

                                m_ErrorCollector.AddWarning(new ECTextEntry("C1"));
                            }

                            else if (Delta < -32)
                            {
                                Delta = Delta + 64;
                                m_ErrorCollector.AddWarning(new ECTextEntry("C2"));
                            }

                            // Answers at or behind the current block repeat the send and use up an
                            // attempt.
                            if (Delta <= 0)
                            {
                                Repeat--;
                                continue;
                            }

                            ValidCode = true;
                            Flag = 0;


                            continue;
                        }

                        ValidCode = true;
                        break;
                    }
                    m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received no answer to command")));
                    Repeat--;
                }

                // No accepted answer after three attempts restores measuring mode, warns and shows
                // a message box.
                if (!ValidCode)
                {
                    SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                    m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Error during software download")));
                    MessageBox.Show(String.Format("Error loading software to sensor {0}", SensorID), "Warning");

                    return false;
                }


                switch (Flag)
                {
                    case 1:
                        SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                        m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received error flag from realtime software during download")));
                        MessageBox.Show(String.Format("Error loading software to sensor {0}", SensorID), "Warning");
                        return false;
                    case 2:
                        SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                        m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received error flag from realtime software during download")));
                        MessageBox.Show(String.Format("Error loading software to sensor {0}", SensorID), "Warning");
                        return false;
                    case 3:

                        // Sends 100 once if the progress after the last counted block was still
                        // below it.
                        if ((LastProgress < 100) && (UploadProgress != null))
                            UploadProgress(100);

                        // Unlike the base path, the connection stays open; measuring mode is set,
                        // and half a second passes before the flash-protection request.
                        SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                        Thread.Sleep(500);

                        MCModbusServiceMessageSensorSetFlashProtection
                            SetFlashProtection = new MCModbusServiceMessageSensorSetFlashProtection(m_ErrorCollector);

                        SetFlashProtection.SensorID = SensorID;
                        MCModbusServiceMessageSensorSetFlashProtectionAnswer
                            SetFlashAnswer = new MCModbusServiceMessageSensorSetFlashProtectionAnswer(m_ErrorCollector);

                        // Sent silently, so a failure only adds a warning;
                        // ProcessTransparentDiagnosisMessage reconnects before sending.
                        if (!ProcessTransparentDiagnosisMessage(SetFlashProtection, SetFlashAnswer, true))
                        {
                            m_ErrorCollector.AddWarning("Flash Protection not executed");
                        }
                        else
                        {
                            // Status 0 and 1 are logged; any other status is neither logged nor
                            // treated as a failure.
                            if (SetFlashAnswer.FlashProtectionStatus == 0)
                            {
                                m_ErrorCollector.AddLog("Flash Protection activated");
                            }
                            else
                                if (SetFlashAnswer.FlashProtectionStatus == 1)
                            {
                                m_ErrorCollector.AddLog("Device already locked");
                            }
                        }

                        return true;
                    case 0:
                        break;
                }

                // Same integer percent as in the base download.
                int Progress = (Offset * 100) / Size;

                if (Progress != LastProgress)
                {
                    if (UploadProgress != null)
                        UploadProgress(Progress);

                    LastProgress = Progress;
                }

                // Wraps from 63 to 0 like the base sequence number.
                SequeceIDBase++;
                SequeceIDBase = SequeceIDBase & 0x3F;
            }

            // As in the base download, the data ran out without a finish flag from the sensor, which
            // counts as a failed download.
            SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

            m_ErrorCollector.AddWarning(new ECTextEntry(String.Format("Received no finish flag from realtime software at end of data")));
            MessageBox.Show(String.Format("Error loading software to sensor {0}", SensorID), "Warning");
            return false;
        }

        /// <summary>
        /// Asks the base which application is running; a loader answer succeeds with its version
        /// string. Any other application is sent a switch request, the connection is closed, three
        /// seconds pass, and false is returned so the caller's next attempt can find the loader.
        /// VersionString is empty on every false return.
        /// </summary>
        private bool ConnectToLoader(out string VersionString)
        {
            // The connect result is ignored; a failed connect shows up as a failed version request
            // below.
            ConnectToSensor();

            MCModbusServiceMessageMeterGetSoftwareVersion SoftwareVersionMessage = new MCModbusServiceMessageMeterGetSoftwareVersion(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerSoftwareVersion AnswerMessage = new MCModbusServiceMessageMeterAnswerSoftwareVersion(m_ErrorCollector);

            if (m_SensorInterface.CallSensor(SoftwareVersionMessage, AnswerMessage,
                                                5000,
                                                5000))
            {
                if (AnswerMessage.ApplicationType != MCModbusServiceMessage.T_ApplicationType.Loader)
                {
                    MCModbusServiceMessageMeterSwitchApplicationType
                        SwitchApplicationMessage = new MCModbusServiceMessageMeterSwitchApplicationType(m_ErrorCollector);

                    // No answer object is passed. If the switch request fails, the method returns
                    // at once without disconnecting or waiting.
                    if (!m_SensorInterface.CallSensor(SwitchApplicationMessage, null,
                                                        5000,
                                                        5000))
                    {
                        VersionString = "";
                        return false;
                    }

                    DisconnectFromSensor();
                    Thread.Sleep(3000);

                    VersionString = "";
                    return false;
                }
                else
                {
                    VersionString = AnswerMessage.GetVersion();
                    return true;
                }
            }
            else
            {
                VersionString = "";
                return false;
            }
        }

        /// <summary>
        /// Sensor-addressed counterpart of ConnectToLoader. The SensorID parameter hides the
        /// property of the same name, and the caller passes the property. After a switch request it
        /// waits three seconds without disconnecting, and the caller's loop sends a reset before
        /// the next try.
        /// </summary>
        private bool ConnectToSensorLoader(int SensorID, out string VersionString)
        {
            ConnectToSensor();

            MCModbusServiceMessageSensorGetSoftwareVersion SoftwareVersionMessage = new MCModbusServiceMessageSensorGetSoftwareVersion(m_ErrorCollector);
            SoftwareVersionMessage.SensorID = SensorID;
            MCModbusServiceMessageSensorAnswerSoftwareVersion AnswerMessage = new MCModbusServiceMessageSensorAnswerSoftwareVersion(m_ErrorCollector);

            if (m_SensorInterface.CallSensor(SoftwareVersionMessage, AnswerMessage,
                                                5000,
                                                5000))
            {
                // Only a loader answer counts as success; the version string is taken from that
                // answer alone.
                if (AnswerMessage.ApplicationType != MCModbusServiceMessage.T_ApplicationType.Loader)
                {
                    MCModbusServiceMessageSensorSwitchApplicationType
                        SwitchApplicationMessage = new MCModbusServiceMessageSensorSwitchApplicationType(m_ErrorCollector);
                    SwitchApplicationMessage.SensorID = SensorID;

                    if (!m_SensorInterface.CallSensor(SwitchApplicationMessage, null,
                                                        5000,
                                                        5000))
                    {
                        VersionString = "";
                        return false;
                    }

                    Thread.Sleep(3000);

                    VersionString = "";
                    return false;
                }
                else
                {
                    VersionString = AnswerMessage.GetVersion();
                    return true;
                }
            }
            else
            {
                VersionString = "";
                return false;
            }
        }
    }
}
