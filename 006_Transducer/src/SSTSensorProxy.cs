/*
 * Manages the service tool's link to a central unit and its attached sensors. Each operation
 * becomes a request/answer message pair sent through the one active MCTCPInterface held in
 * m_SensorInterface. SetControls must run before any other call: every path reads the
 * configuration it stores, and it picks the serial or TCP interface, which later connection or
 * serial-setting changes choose again. Nearly every public operation calls ConnectToSensor, then
 * CallSensor, and on failure shows a message box that ends with IDSTring. Firmware updates for a
 * sensor or for the central unit move the device into its loader, check board type, version,
 * checksum and key, then stream the data in numbered blocks and report progress through
 * UploadProgress.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using BasicControls;
using ErrorCollector;
using ModbusCommunication;
using System.Threading;
using System.Net;

using System.Text.RegularExpressions;
using BasicInterfaces;
using System.IO.Ports;

namespace Transducer
{
    /// <summary>
    /// Proxyclass für das Sensorsystem
    /// </summary>
    public class SSTSensorProxy
    {
        /// <summary>
        /// Values stored in m_ConnectionAvailable. ConnectToCentralUnit sets Loader when the
        /// central unit answers from its loader, and Application only after a successful
        /// configuration scan. Disconnecting, a failed scan or an unanswered version request set
        /// NoConnection.
        /// </summary>
        public enum T_ConnectionType
        {
            NoConnection = 0,
            Application,
            Loader
        }

        public delegate void ProgressHandler(int Progress);

        /// <summary>
        /// Raised by both block upload loops with a whole-number percentage from 0 to 100 whenever
        /// that number changes, and once more with 100 when the finish flag arrives before 100 was
        /// reported. It is raised only when a handler is attached.
        /// </summary>
        public event ProgressHandler UploadProgress;

        /// <summary>
        /// Value given to the constructor; ConfigSensors passes it on to every
        /// SSTConfigurationSensor it creates.
        /// </summary>
        public bool Development
        {
            get { return m_Development; }
        }


        /// <summary>
        /// Device kinds that GetDeviceType derives from an article number; GetExternalArticleNumber
        /// switches on them to pick a provider-specific number.
        /// </summary>
        private enum T_DeviceType
        {
            NoDevice = 0,
            Base,
            Sensor3A,
            Sensor3B,
            Sensor3C,
            Sensor12A,
            Sensor12B,
        }

        /// <summary>
        /// Target of the cast applied to the provider number that the central unit reports (see
        /// GetCentralUnitHardwareProvider). Value 0 makes GetExternalArticleNumber return article
        /// numbers unchanged.
        /// </summary>
        private enum T_HardwareProvider
        {
            Master = 0,
            Daltaren,
            QuariRo,   
        }

        /// <summary>
        /// Handed to every message object and interface instance this class creates; the upload
        /// steps also write their warnings and log lines into it.
        /// </summary>
        private IECCollector m_ErrorCollector;
        /// <summary>
        /// Set by SetControls. It supplies the connection kind, Modbus ID, COM port and IP address,
        /// so it must be set before any method that talks to the device runs.
        /// </summary>
        private ISSTSystemConfiguration m_SystemConfiguration;
        /// <summary>
        /// Sensor list that ConfigSensors fills and updates; DisconnectFromCentralUnit and
        /// ResetConfiguration clear it.
        /// </summary>
        private ISSTSensorList m_SensorList;

        /// <summary>
        /// Momentan verwendete Schnittstelle
        /// </summary>
        private MCTCPInterface m_SensorInterface = null;
        /// <summary>
        /// Verwendete TCP-Schnittstelle
        /// </summary>
        private MCTCPInterface m_TCPSensor = null;
        /// <summary>
        /// Verwendete Serielle Schnittstelle
        /// </summary>
        private MCTCPInterface m_SerialSensor = null;

        /// <summary>
        /// Connection state shown to callers through ConnectionAvailable. The connect and
        /// disconnect paths write it sometimes through the property and sometimes directly, with
        /// the same effect.
        /// </summary>
        private T_ConnectionType m_ConnectionAvailable = T_ConnectionType.NoConnection;

        private bool m_Development;

        /// <summary>
        /// Loop condition of the polling thread started by KeepLoaderConnection.
        /// DisconnectFromSensor clears it, and so does the thread itself when a version request
        /// fails; it is shared between that thread and the caller's thread.
        /// </summary>
        private bool m_KeepLoaderConnection;

        /// <summary>
        /// Serial settings that SetSensorInterface last derived from the preferences indices, in
        /// the form the MCTCPInterface constructors and SetCommunicationParameter take.
        /// </summary>
        private int m_Baudrate;
        private System.IO.Ports.Parity m_Parity;
        private System.IO.Ports.StopBits m_Stopbits;


        /// <summary>
        /// Returns the list stored by SetControls.
        /// </summary>
        public ISSTSensorList SensorList
        {
            get
            {
                return this.m_SensorList;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns the configuration stored by SetControls, seen through its
        /// ISSTSystemConfiguration interface.
        /// </summary>
        public ISSTSystemConfiguration ISSTSystemConfiguration
        {
            get
            {
                return this.m_SystemConfiguration;
            }
            set
            {
            }
        }

        /// <summary>
        /// Public view of m_ConnectionAvailable; ConnectToCentralUnit writes through it on success.
        /// </summary>
        public T_ConnectionType ConnectionAvailable
        {
            get
            {
                return m_ConnectionAvailable;
            }
            set
            {
                this.m_ConnectionAvailable = value;
            }
        }

        /// <summary>
        /// Identifies the device in error messages: the Modbus ID as text for a Modbus connection,
        /// the configured IP address for TCP, and an empty string for any other connection kind. It
        /// reads m_SystemConfiguration, so SetControls must have run before it is used.
        /// </summary>
        public string IDSTring
        {
            get
            {
                string IDString ="";

                switch(m_SystemConfiguration.SensorConnection)
                {
                    case T_SensorConnection.Modbus:
                        IDString = m_SystemConfiguration.ModbusID.ToString();
                        break;
                    case T_SensorConnection.TCP:
                        IDString = m_SystemConfiguration.IPAdresse;
                        break;
                }

                return IDString;
            }
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="ErrorCollector"></param>
        /// <param name="Development"></param>
        public SSTSensorProxy(IECCollector ErrorCollector,
                              bool Development)
        {
            // Only stores the collaborators; there is no interface to talk through until
            // SetControls runs.
            this.m_ErrorCollector = ErrorCollector;
            this.m_Development = Development;
        }

        /// <summary>
        /// Stores the configuration control and the sensor list, builds or selects the interface
        /// for the current connection kind, and then subscribes to ConnectionChanged so that a
        /// later switch between Modbus and TCP selects the matching interface again.
        /// </summary>
        public void SetControls(SSTSensorCommandControl SystemConfiguration, ISSTSensorList SensorList)
        {
            this.m_SystemConfiguration = SystemConfiguration;
            this.m_SensorList = SensorList;

            // Must run before any communication method, because every one of them uses
            // m_SensorInterface, which stays null until this call.
            SetSensorInterface();

            // Only changes of connection kind arrive through this event; serial parameter changes
            // come in through SerialConfiguration_ValuesChanged.
            SystemConfiguration.ConnectionChanged += new SSTSensorCommandControl.ConnectionChangedHandler(SystemConfiguration_ConnectionChanged);
        }

        /// <summary>
        /// Reads the central unit's version and compares it with NecessaryVersion as integers made
        /// by removing every 'V' and every dot, so "V1.04.010" becomes 104010. The comparison
        /// orders versions as intended only when both strings use the same number of digits per
        /// part. When the check fails, MessageType 0 or 1 selects the explanation text; other
        /// values show nothing. A conversion error, such as the empty string returned when the
        /// device does not answer, is caught and gives false.
        /// </summary>
        public bool CheckVersionFeatureUpToDate(string NecessaryVersion, int MessageType)
        {
            string ActualVersion = GetCentralUnitSoftwareVersion();

            try
            {
                int Actual = System.Convert.ToInt32(ActualVersion.Replace("V","").Replace(".",""));
                int Necessary = System.Convert.ToInt32(NecessaryVersion.Replace("V","").Replace(".",""));

                if (Actual <= Necessary)
                {
                    switch ( MessageType )
                    {
                        case 0:
                            MessageBox.Show(SSTUserTextManager.UserText.GetFormatedText(SSTUserTextManager.ID.ERROR_OLDSOFTWAREVERSION, NecessaryVersion, ActualVersion, null, null), SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                            break;
                        case 1:
                            MessageBox.Show(SSTUserTextManager.UserText.GetFormatedText(SSTUserTextManager.ID.ERROR_OLDSOFTWAREVERSION_INTERVALLENGTH, NecessaryVersion, ActualVersion, null, null), SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                            break;
                    }

                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Turns the baud index stored in the preferences into a rate: 1 gives 115200, 2 gives
        /// 57600, and 5 gives 9600. Any index outside 1 to 5 falls back to 115200.
        /// </summary>
        int ServiceToolBaudConvertion(int ServiceToolBaud)
        {
            switch(ServiceToolBaud)
            {
                case 1: return 115200;
                case 2: return 57600;
                case 3: return 38400;
                case 4: return 19200;
                case 5: return 9600;
                default: return 115200;
            }
        }

        /// <summary>
        /// Turns the parity index from the preferences into Parity: 1 gives None, 2 Odd, 3 Even.
        /// Any other index falls back to Even.
        /// </summary>
        Parity ServiceToolParityConvertion(int ServiceToolParity)
        {
            switch(ServiceToolParity)
            {
                case 1: return Parity.None;
                case 2: return Parity.Odd;
                case 3: return Parity.Even;
                default: return Parity.Even;
            }
        }

        /// <summary>
        /// Index 2 gives two stop bits; 1 and every other value give one.
        /// </summary>
        StopBits ServiceToolStopbitsConvertion(int ServiceToolStopbits)
        {
            switch(ServiceToolStopbits)
            {
                case 1: return StopBits.One;
                case 2: return StopBits.Two;
                default: return StopBits.One;
            }
        }

        /// <summary>
        /// Handler for the configuration control's ConnectionChanged event. The argument is not
        /// used, because SetSensorInterface reads the current connection kind itself.
        /// </summary>
        void SystemConfiguration_ConnectionChanged(T_SensorConnection SensorConnection)
        {
            SetSensorInterface();
        }

        /// <summary>
        /// Entry point for changed serial settings. Passing true makes SetSensorInterface read and
        /// apply the serial parameters again even when a serial instance already exists.
        /// </summary>
        public void SerialConfiguration_ValuesChanged()
        {
            SetSensorInterface(true);
        }

        /// <summary>
        /// Selects m_SensorInterface by the configured connection kind. The serial or TCP instance
        /// is created on first use and kept in its own field, so switching back and forth reuses
        /// it. For Modbus, baud rate, parity and stop bits are read from the preferences whenever
        /// no serial instance exists yet or Changed is true. Connection kinds other than Modbus and
        /// TCP leave the current interface untouched.
        /// </summary>
        private void SetSensorInterface(bool Changed = false)
        {
            switch(m_SystemConfiguration.SensorConnection)
            {
                case T_SensorConnection.Modbus:
                    if (Changed || m_SerialSensor == null)
                    {
                        // Example: preferences indices 2, 3 and 1 give 57600 baud, even parity and
                        // one stop bit.
                        m_Baudrate = ServiceToolBaudConvertion(SSTSystem.TheSystem.Preferences.ServiceToolBaudIndex);
                        m_Parity = ServiceToolParityConvertion(SSTSystem.TheSystem.Preferences.ServiceToolParityIndex);
                        m_Stopbits = ServiceToolStopbitsConvertion(SSTSystem.TheSystem.Preferences.ServiceToolStopbitsIndex);


                        // With the COM-server setting, the instance is built from the serial
                        // parameters and given the host address from the preferences instead of a
                        // COM port; a new one is made each time this block runs.
                        if (SSTSystem.TheSystem.Configuration.SerialComServer)
                        {
                            m_SerialSensor = new MCTCPInterface(m_ErrorCollector, m_Baudrate, m_Stopbits, m_Parity);
                            m_SerialSensor.HostName = SSTSystem.TheSystem.Preferences.HostAddress;
                        }

                        // On a settings change, the existing instance keeps its port and only gets
                        // the new parameters. Otherwise, without a COM server, a COM-port instance
                        // is made.
                        if (Changed)
                        {
                            m_SerialSensor.SetCommunicationParameter(m_Baudrate, m_Stopbits, m_Parity);
                        }
                        else if (!SSTSystem.TheSystem.Configuration.SerialComServer)
                        {
                            m_SerialSensor = new MCTCPInterface(m_ErrorCollector, m_SystemConfiguration.COMPort, m_Baudrate, m_Stopbits, m_Parity);
                        }
                    }


                    // Only the active reference changes; the cached serial and TCP instances stay
                    // in their own fields.
                    if(m_SensorInterface != m_SerialSensor)
                    {
                        m_SensorInterface = m_SerialSensor;
                    }
                    break;
                case T_SensorConnection.TCP:
                    // The TCP instance is created once. ConnectToSensor sets its host name from
                    // the configured IP address before each connect.
                    if(m_TCPSensor == null)
                    {
                        m_TCPSensor = new MCTCPInterface(m_ErrorCollector, MCTCPInterface.SSTInterfaceType.TCP);
                    }

                    if(m_SensorInterface != m_TCPSensor)
                    {
                        m_SensorInterface = m_TCPSensor;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends a blink-mode message asking the central unit to show the active sensors and store
        /// changes, then disconnects. The answer is not checked, so the disconnect happens even
        /// when the device did not reply.
        /// </summary>
        public void Cleanup()
        {
            MCModbusServiceMessageMeterSetBlinkMode setBlinkMode = new MCModbusServiceMessageMeterSetBlinkMode(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerBlinkMode encBlinkMode = new MCModbusServiceMessageMeterAnswerBlinkMode(m_ErrorCollector);
            setBlinkMode.BlinkMode = MCModbusServiceMessageMeterSetBlinkMode.T_BlinkMode.ShowActiveAndStoreChanges;

            m_SensorInterface.CallSensor(setBlinkMode, encBlinkMode, 5000, 5000);

            m_SensorInterface.Disconnect();
        }
        
        /// <summary>
        /// Maps five known article numbers to device kinds. Any other string, including an empty
        /// one, gives NoDevice.
        /// </summary>
        private T_DeviceType GetDeviceType(string ArticleNumber)
        {
            switch(ArticleNumber)
            {
                case "9GZ000241": return T_DeviceType.Base;
                case "9GZ000242": return T_DeviceType.Sensor3A;
                case "9GZ000243": return T_DeviceType.Sensor3B;
                case "9GZ000247": return T_DeviceType.Sensor12A;
                case "9GZ000248": return T_DeviceType.Sensor12B;
            }

            return T_DeviceType.NoDevice;
        }

        /// <summary>
        /// Translates an internal article number into the number used by the given hardware
        /// provider. Provider 0 returns the input unchanged. The other two providers map each known
        /// device kind to their own number and give an empty string for an unknown article. An
        /// integer outside the enum range reaches the outer default and also gives an empty string.
        /// Example: provider 2 with the article number mapped to Base gives "U100A".
        /// </summary>
        public string GetExternalArticleNumber(int iHardwareProvider, string ArticleNumber)
        {
            // The cast does not check the range; values outside the enum fall into the default
            // case below.
            T_HardwareProvider hardwarePrvider = (T_HardwareProvider)iHardwareProvider;

            switch( hardwarePrvider )
            {
                case T_HardwareProvider.Master: 
                    return ArticleNumber;               

                case T_HardwareProvider.Daltaren:
                    switch(GetDeviceType(ArticleNumber))
                    {
                        case T_DeviceType.Base:
                            return "11758"; //Sensor10

                        case T_DeviceType.Sensor3A:
                            return "11769"; //Sensor13S2MA1E

                        case T_DeviceType.Sensor3B:
                            return "11770"; //Sensor13S2MkA1E

                        case T_DeviceType.Sensor12A:
                            return "11759"; //Sensor15S12MA (Sensor14S2M)

                        case T_DeviceType.Sensor12B:
                            return "11768"; //Sensor15S12AI

                        case T_DeviceType.NoDevice:
                            return "";

                        default:
                            return ArticleNumber;
                    }

                case T_HardwareProvider.QuariRo:
                    switch(GetDeviceType(ArticleNumber))
                    {
                        case T_DeviceType.Base:
                            return "U100A";

                        case T_DeviceType.Sensor3A:
                            return "U100B";

                        case T_DeviceType.Sensor3B:
                            return "U100D";

                        case T_DeviceType.Sensor12A:
                            return "U100C";

                        case T_DeviceType.Sensor12B:
                            return "U100E";

                        case T_DeviceType.NoDevice:
                            return "";

                        default:
                            return ArticleNumber;
                    }

                default:
                    return "";
            }
        }

        #region Sensor Functions

        /// <summary>
        /// Opens the link and classifies the device. After connecting, it sets the standard blink
        /// mode as a first check that the unit answers, then asks for the software version. A unit
        /// running its loader is recorded as Loader and no sensor scan is done. A running
        /// application triggers a scan without restarting identification and is recorded as
        /// Application only if the scan succeeds. Configuration is only passed on to
        /// DisconnectFromCentralUnit.
        /// </summary>
        public bool ConnectToCentralUnit(ISSTSystemConfiguration Configuration)
        {
            // The BCBusyBee object lives for the whole connect sequence and is disposed on every
            // return path, including the early ones.
            using(new BCBusyBee())
            {
                if(!ConnectToSensor())
                {
                    ShowConnectionError();
                    return false;
                }

                MCModbusServiceMessageMeterSetBlinkMode setBlinkMode = new MCModbusServiceMessageMeterSetBlinkMode(m_ErrorCollector);
                MCModbusServiceMessageMeterAnswerBlinkMode encBlinkMode = new MCModbusServiceMessageMeterAnswerBlinkMode(m_ErrorCollector);
                setBlinkMode.BlinkMode = MCModbusServiceMessageMeterSetBlinkMode.T_BlinkMode.BlinkMode_Standard;
                // If the unit does not accept the blink command, DisconnectFromCentralUnit clears
                // the sensor list, sends the closing blink message, disconnects and resets the
                // state before false is returned.
                if(!m_SensorInterface.CallSensor(setBlinkMode, encBlinkMode, 5000, 5000))
                {
                    ShowConnectionError();

                    DisconnectFromCentralUnit(Configuration);
                    return false;
                }

                MCModbusServiceMessageMeterGetSoftwareVersion getSoftwareVersion = new MCModbusServiceMessageMeterGetSoftwareVersion(this.m_ErrorCollector);
                MCModbusServiceMessageMeterAnswerSoftwareVersion answerSoftwareVersion = new MCModbusServiceMessageMeterAnswerSoftwareVersion(this.m_ErrorCollector);
                if(this.m_SensorInterface.CallSensor(getSoftwareVersion, answerSoftwareVersion, 5000, 5000))
                {
                    // In the loader state the method returns at once, without scanning sensors.
                    if(answerSoftwareVersion.ApplicationType == MCModbusServiceMessage.T_ApplicationType.Loader)
                    {
                        ConnectionAvailable = T_ConnectionType.Loader;
                        return true;
                    }

                    // A failed scan has already shown the connection error inside
                    // ScanConfiguration; here only the state is reset.
                    if(!ScanConfiguration(false))
                    {
                        m_ConnectionAvailable = T_ConnectionType.NoConnection;
                        return false;
                    }

                    ConnectionAvailable = T_ConnectionType.Application;
                    return true;
                }

                // No answer to the version request: the state becomes NoConnection and false is
                // returned without a message box.
                m_ConnectionAvailable = T_ConnectionType.NoConnection;
                return false;
            }
        }


        /// <summary>
        /// Clears the scanned sensors, sends the closing blink message and disconnects through
        /// Cleanup, then resets the state. It returns true whatever the device answered.
        /// </summary>
        public bool DisconnectFromCentralUnit(ISSTSystemConfiguration Configuration)
        {
            m_SensorList.ClearConfigurationSensors();
            Cleanup();

            this.m_ConnectionAvailable = T_ConnectionType.NoConnection;

            return true;
        }

        /// <summary>
        /// Discards the known sensors and scans again with a restarted identification, so every
        /// sensor is added anew; the scan result is not passed back.
        /// </summary>
        public void ResetConfiguration(ISSTSystemConfiguration Configuration)
        {
            m_SensorList.ClearConfigurationSensors();

            ScanConfiguration(true);
        }

        /// <summary>
        /// Collects the serial numbers of the attached sensors and merges them into the sensor
        /// list. With RestartIdentification the central unit is put into update mode first and back
        /// into measuring mode afterwards. Returns true only when the hardware scan succeeded; a
        /// failed scan shows the connection error once, here.
        /// </summary>
        public bool ScanConfiguration(bool RestartIdentification)
        {
            bool scanSensors = false;
            bool configSensors = false;

            int[] serialNumbers = null;

            using(new BCBusyBee())
            {
                if(RestartIdentification)
                {
                    this.SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeUpdate);
                }
                // ScanHardwareConfiguration connects on its own and, when asked to, starts a fresh
                // identification run before polling.
                scanSensors = this.ScanHardwareConfiguration(out serialNumbers, RestartIdentification);

                if(!scanSensors)
                {
                    ShowConnectionError();
                }
                else
                {
                    // ConfigSensors returns at once if the array is null.
                    this.ConfigSensors(serialNumbers);
                    configSensors = true;
                }

                // Runs even when the scan failed, so a restarted identification never leaves the
                // unit in update mode through this path.
                if(RestartIdentification)
                {
                    this.SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                }

                return configSensors;
            }
        }

        /// <summary>
        /// Prepares and opens the active interface for the configured connection kind. Modbus uses
        /// the configured Modbus ID and COM port; TCP uses the configured IP address with Modbus ID
        /// 0. If the first Connect fails, the interface is disconnected and exactly one more
        /// Connect is tried, and its result is returned. Any other connection kind returns true
        /// without touching the link.
        /// </summary>
        private bool ConnectToSensor()
        {
            m_SensorInterface.ModbusID = m_SystemConfiguration.ModbusID;

            if(m_SystemConfiguration.SensorConnection == T_SensorConnection.Modbus)
            {
                // The port is set on the current instance before SetSensorInterface runs. That
                // call does not rebuild an existing serial instance, so this assignment is what
                // passes a changed COM port on to it.
                m_SensorInterface.COMPort = m_SystemConfiguration.COMPort;
                SetSensorInterface();

                if(!m_SensorInterface.Connect())
                {
                    this.m_SensorInterface.Disconnect();

                    return m_SensorInterface.Connect();
                }

                return true;
            }

            if(m_SystemConfiguration.SensorConnection == T_SensorConnection.TCP)
            {
                this.m_SensorInterface.HostName = m_SystemConfiguration.IPAdresse;
                // Over TCP the ID set from the configuration above is replaced by 0, so the
                // configured Modbus ID only takes effect on serial links.
                m_SensorInterface.ModbusID = 0;

                if(!m_SensorInterface.Connect())
                {
                    m_SensorInterface.Disconnect();

                    return m_SensorInterface.Connect();
                }

                return true;
            }

            return true;
        }
        

        /// <summary>
        /// Starts a new thread running LoaderConnectionFunction and returns at once. The thread
        /// keeps default settings, so it is a foreground thread, and each call starts another one.
        /// </summary>
        public void KeepLoaderConnection()
        {
            this.m_KeepLoaderConnection = true;
            ThreadStart threadFunction = new ThreadStart(LoaderConnectionFunction);
            Thread loaderConnectionThread = new Thread(threadFunction);

            loaderConnectionThread.Start();
        }

        /// <summary>
        /// While m_KeepLoaderConnection is true, sends a software-version request and then sleeps
        /// one second. The first failed request clears the flag and ends the thread, so a single
        /// lost answer stops the polling. The thread uses the same m_SensorInterface as every other
        /// method here.
        /// </summary>
        private void LoaderConnectionFunction()
        {
            while (this.m_KeepLoaderConnection)
            {
                MCModbusServiceMessageMeterGetSoftwareVersion getSoftwareVersion = new MCModbusServiceMessageMeterGetSoftwareVersion(this.m_ErrorCollector);
                MCModbusServiceMessageMeterAnswerSoftwareVersion answerSoftwareVersion = new MCModbusServiceMessageMeterAnswerSoftwareVersion(this.m_ErrorCollector);

                if (m_SensorInterface.CallSensor(getSoftwareVersion, answerSoftwareVersion, 5000, 5000) == false)
                {
                    this.m_KeepLoaderConnection = false;

                    return;
                }

                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Disconnects the active interface and stops the loader polling thread at its next loop
        /// check; it always returns true.
        /// </summary>
        private bool DisconnectFromSensor()
        {
           this.m_SensorInterface.Disconnect();

           this.m_KeepLoaderConnection = false;

           return true;
        }

        /// <summary>
        /// Connects, optionally starts a new identification run, then polls until the device
        /// reports identification as no longer active. The answer object is created once and
        /// reused, so its Active flag carries from one poll to the next; it is preset to true so
        /// that the loop runs at least once. SerialNumbers stays null on every failure path.
        /// </summary>
        private bool ScanHardwareConfiguration(out int[] SerialNumbers, bool RestartIdentification)
        {
            SerialNumbers = null;

            if(!this.ConnectToSensor())
            {
                return false;
            }

            MCModbusServiceMessageMeterStartIdentification startIdentification = new MCModbusServiceMessageMeterStartIdentification(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerStartIdentification answerStartIdentification = new MCModbusServiceMessageMeterAnswerStartIdentification(m_ErrorCollector);

            if(RestartIdentification)
            {
                // The start request is sent only when RestartIdentification is set, and a missing
                // answer ends the scan with false. This call passes 10000 as its last CallSensor
                // argument, where the other calls pass 5000.
                if(!this.m_SensorInterface.CallSensor(startIdentification, answerStartIdentification, 5000, 10000))
                {
                    return false;
                }
            }

            MCModbusServiceMessageMeterAnswerGetIdentification getIdentificationResult = new MCModbusServiceMessageMeterAnswerGetIdentification(m_ErrorCollector);

            getIdentificationResult.Active = true;

            int retryCounter = 10;
            while(getIdentificationResult.Active && retryCounter > 0)
            {
                MCModbusServiceMessageMeterGetIdentification getIdentification = new MCModbusServiceMessageMeterGetIdentification(m_ErrorCollector);

                // A missing answer ends the scan at once instead of using up one of the polls.
                if(!this.m_SensorInterface.CallSensor(getIdentification, getIdentificationResult, 5000, 5000))
                {
                    return false;
                }

                if(getIdentificationResult.Active)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                // At most 10 polls are made. Each poll that still reports Active is followed by a
                // one-second pause, so a unit that stays active costs about ten seconds plus the
                // call times before the scan fails below.
                retryCounter--;
            }

            if(getIdentificationResult.Active)
            {
                return false;
            }

            SerialNumbers = getIdentificationResult.GetSeriesNumbers();

            if(RestartIdentification)
            {
                // After a restarted identification the method waits another two seconds before
                // returning the serial numbers; without a restart there is no extra wait.
                System.Threading.Thread.Sleep(2000);
            }

            return true;
        }

        /// <summary>
        /// Merges the scanned serial numbers into the sensor list. A known serial only has its
        /// operation mode refreshed. A new serial becomes an SSTConfigurationSensor, which is added
        /// only if its SensorID is not int.MaxValue and then receives its mode and, unless that
        /// mode is synchronized, a warning blink indicator. Each sensor costs at least one extra
        /// round trip for the mode query, and a failed query leaves the mode as it was.
        /// </summary>
        private void ConfigSensors(int[] SerialNumbers)
        {
            if(SerialNumbers == null)
            {
                return;
            }

            for(int i = 0; i < SerialNumbers.Length; i++)
            {
                int sensorIndex = -1;
                // Both values are out arguments of SensorExists, so the callee must overwrite them
                // and these starting values are never read.
                int sensorNumber = 3;

                m_SensorList.SensorExists(SerialNumbers[i], out sensorIndex, out sensorNumber);

                if(sensorIndex != -1) // Sensor ist vorhanden
                {
                    // Operation Mode zu dem bestehenden Sensor holen und updaten

                    MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode opMode = m_GetSensorOperationMode(sensorIndex);
                    // The value -1 cast to T_SensorMode is what m_GetSensorOperationMode returns
                    // when it could not read a mode; in that case the list is left unchanged.
                    if (opMode != (MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode)(-1))
                    {
                        m_SensorList.SetSensorMode(SerialNumbers[i], opMode, sensorNumber);
                    }
                }
                else
                {
                    // The proxy itself is passed to the new sensor object. A resulting SensorID of
                    // int.MaxValue is treated as unusable, and the sensor is not added.
                    SSTConfigurationSensor configurationSensor = new SSTConfigurationSensor(m_ErrorCollector, m_Development, SerialNumbers[i], this); 

                    if(configurationSensor.SensorID != int.MaxValue)
                    {
                        m_SensorList.AddSensor(configurationSensor);

                        MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode opMode = m_GetSensorOperationMode(configurationSensor.SensorID);
                        if (opMode != (MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode)(-1))
                        {
                            configurationSensor.SensorOpMode = opMode;

                            // Any mode read back other than SynchronizedMode marks the new sensor
                            // with a warning blink indicator.
                            if (opMode != MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode.SynchronizedMode)
                            {
                                configurationSensor.BlinkIndicatorType = BlinkIndicatorType.Warning;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Connects and asks for the operation mode of the sensor with the given ID. A failed
        /// connection and a missing answer both return -1 cast to T_SensorMode, which callers
        /// compare against; only the connection failure shows a message box.
        /// </summary>
        public MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode m_GetSensorOperationMode(int sensorID)
        {
            if (!ConnectToSensor())
            {
                ShowConnectionError();
                return (MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode)(-1);
            }

            MCModbusServiceMessageGetSensorOperationMode getOpMode = new MCModbusServiceMessageGetSensorOperationMode(m_ErrorCollector);
            MCModbusServiceMessageAnswerSensorOperationMode answerOpMode = new MCModbusServiceMessageAnswerSensorOperationMode(m_ErrorCollector);


            getOpMode.SensorID = sensorID;

            if(m_SensorInterface.CallSensor(getOpMode, answerOpMode, 5000, 5000) == true)
            {
                return answerOpMode.SensorMode;
            }

            return (MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode)(-1);
        }
       
        /// <summary>
        /// Sets the blink mode of the device with the given serial number: identification blinking
        /// when ActiveSensor is true, standard blinking otherwise. It does not connect first and
        /// ignores the answer, so it relies on a link that is already open.
        /// </summary>
        public void ShowSensor(int SerialNumber, bool ActiveSensor)
        {
            MCModbusServiceMessageMeterSetBlinkMode blinkMessage = new MCModbusServiceMessageMeterSetBlinkMode(this.m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerBlinkMode blinkMessageAnswer = new MCModbusServiceMessageMeterAnswerBlinkMode(this.m_ErrorCollector);

            blinkMessage.SerialNumber = SerialNumber;

            if(ActiveSensor)
            {
                blinkMessage.BlinkMode = MCModbusServiceMessageMeterSetBlinkMode.T_BlinkMode.BlinkMode_Identification;
            }
            else
            {
                blinkMessage.BlinkMode = MCModbusServiceMessageMeterSetBlinkMode.T_BlinkMode.BlinkMode_Standard;
            }

            m_SensorInterface.CallSensor(blinkMessage, blinkMessageAnswer,5000,5000);
        }

        /// <summary>
        /// Sends a new sensor ID to the device with the given serial number over the current link.
        /// No connect is done first, and the outcome is not reported to the caller.
        /// </summary>
        public void SetSensorID(int SerialNumber, int SensorID)
        {
            MCModbusServiceMessageSensorSetID setIDMessage = new MCModbusServiceMessageSensorSetID(this.m_ErrorCollector);
            MCModbusServiceMessageSensorAnswerID answerIDMessage = new MCModbusServiceMessageSensorAnswerID(this.m_ErrorCollector);

            setIDMessage.SerialNumber = SerialNumber;
            setIDMessage.NewSensorID = SensorID;

            m_SensorInterface.CallSensor(setIDMessage, answerIDMessage, 5000, 5000);
        }

        #endregion

        #region Central Unit

        /// <summary>
        /// liest NTP Mode aus dem Central Unit
        /// </summary>
        /// <param name="OperationMode">NTP Mode out</param>
        /// <returns>true wenn der Befehl funktioniert hat</returns>
        public bool GetNTPServerOperationMode(out MCModbusServiceMessageMeterIdentification.T_NTP_OperationMode OperationMode)
        {
            // Preset so that the out parameter has a value on every return; callers get
            // PlugAndPlay whenever the read fails.
            OperationMode = MCModbusServiceMessageMeterIdentification.T_NTP_OperationMode.PlugAndPlay;

            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return false;
            }

            MCModbusServiceMessageMeterGetNTPServerData getNTPServerData = new MCModbusServiceMessageMeterGetNTPServerData(MCModbusServiceMessageMeterIdentification.T_NTP_Service_Function.NTP_OperationMode, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerNTPServerData answerNTPServerData = new MCModbusServiceMessageMeterAnswerNTPServerData(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getNTPServerData, answerNTPServerData, 5000, 5000))
            {
                // The raw command data is cast straight to the enum, with no range check.
                OperationMode = (MCModbusServiceMessageMeterIdentification.T_NTP_OperationMode)answerNTPServerData.NTPServiceCommandData;
                return true;
            }

            ShowConnectionError();
            return false;
        }

        /// <summary>
        /// setzt in der CU den NTP Server Mode
        /// </summary>
        /// <param name="OperationMode">NTP Server Mode</param>
        /// <returns></returns>
        public bool SetNTPServerOperationMode(MCModbusServiceMessageMeterIdentification.T_NTP_OperationMode OperationMode)
        {
            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return false;
            }

            // The mode is sent as its underlying number, cast to uint.
            MCModbusServiceMessageMeterSetNTPServerData setNTPServerData = new MCModbusServiceMessageMeterSetNTPServerData(MCModbusServiceMessageMeterIdentification.T_NTP_Service_Function.NTP_OperationMode, (uint)OperationMode, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerNTPServerData answerNTPServerData = new MCModbusServiceMessageMeterAnswerNTPServerData(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(setNTPServerData, answerNTPServerData, 5000, 5000))
            {
                return true;
            }

            ShowConnectionError();
            return false;
        }

        /// <summary>
        /// liest die NTPServer IP adresse aus der CU
        /// </summary>
        /// <param name="Server">ID des NTP Servers 1 oder 2</param>
        /// <param name="Address">Adresse</param>
        /// <returns>true wenn der Befehl funktioniert hat</returns>
        public bool GetNTPServerIPAddress(int Server, out IPAddress Address)
        {
            Address = new IPAddress(0);

            MCModbusServiceMessageMeterIdentification.T_NTP_Service_Function ntp_Service = MCModbusServiceMessageMeterIdentification.T_NTP_Service_Function.NTP_Server_1;

            // Only server numbers 1 and 2 are accepted. Any other number returns false before any
            // connection attempt and without a message box.
            if(Server == 1)
            {
                ntp_Service = MCModbusServiceMessageMeterIdentification.T_NTP_Service_Function.NTP_Server_1;
            }
            else if(Server == 2)
            {
                ntp_Service = MCModbusServiceMessageMeterIdentification.T_NTP_Service_Function.NTP_Server_2;
            }
            else
            {
                return false;
            }

            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return false;
            }

            MCModbusServiceMessageMeterGetNTPServerData getNTPServerData = new MCModbusServiceMessageMeterGetNTPServerData(ntp_Service, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerNTPServerData answerNTPServerData = new MCModbusServiceMessageMeterAnswerNTPServerData(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getNTPServerData, answerNTPServerData, 5000, 5000))
            {
                // Unpacks a packed IPv4 value whose first octet is in the top byte: the lowest
                // byte becomes the fourth octet, and each shift by 8 moves one octet further
                // forward. Example: 0x01020304 gives the bytes 1, 2, 3, 4.
                byte[] bytes = new byte[4];
                uint ipAddress;
                ipAddress = answerNTPServerData.NTPServiceCommandData;
                bytes[3] = (System.Convert.ToByte((ipAddress >> 0) & 0x000000ff));
                ipAddress = ipAddress >> 8;
                bytes[2] = (System.Convert.ToByte((ipAddress >> 0) & 0x000000ff));
                ipAddress = ipAddress >> 8;
                bytes[1] = (System.Convert.ToByte((ipAddress >> 0) & 0x000000ff));
                ipAddress = ipAddress >> 8;
                bytes[0] = (System.Convert.ToByte((ipAddress >> 0) & 0x000000ff));
                ipAddress = ipAddress >> 8;

                Address = new IPAddress(bytes);
                return true;
            }

            ShowConnectionError();
            return false;
        }


        /// <summary>
        /// setzt die IP Adresse des NTP Servers in der CU
        /// </summary>
        /// <param name="Server">ID des NTP Servers 1 oder 2</param>
        /// <param name="Address">IPAdresse</param>
        /// <returns></returns>
        public bool SetNTPServerIpAddress(int Server, IPAddress Address)
        {
            MCModbusServiceMessageMeterIdentification.T_NTP_Service_Function ntp_Service = MCModbusServiceMessageMeterIdentification.T_NTP_Service_Function.NTP_Server_1;

            if(Server == 1)
            {
                ntp_Service = MCModbusServiceMessageMeterIdentification.T_NTP_Service_Function.NTP_Server_1;
            }
            else if(Server == 2)
            {
                ntp_Service = MCModbusServiceMessageMeterIdentification.T_NTP_Service_Function.NTP_Server_2;
            }
            else
            {
                return false;
            }

            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return false;
            }

            // Packs the octets with the first octet in the top byte, the reverse of the unpacking
            // in the getters: octets 1, 2, 3, 4 give 0x01020304. An IPv4 address is expected,
            // since only the first four bytes are read.
            byte[] bytes = Address.GetAddressBytes();
            uint ipAddress = bytes[0];
            ipAddress = (ipAddress << 8) + bytes[1];
            ipAddress = (ipAddress << 8) + bytes[2];
            ipAddress = (ipAddress << 8) + bytes[3];

            MCModbusServiceMessageMeterSetNTPServerData setNTPServerData = new MCModbusServiceMessageMeterSetNTPServerData(ntp_Service, ipAddress, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerNTPServerData answerNTPServerData = new MCModbusServiceMessageMeterAnswerNTPServerData(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(setNTPServerData, answerNTPServerData, 5000, 5000))
            {
                return true;
            }

            ShowConnectionError();
            return false;
        }
        /// <summary>
        /// holt die Zentraleinheiten IP Adresse
        /// </summary>
        /// <returns>IP Adresse</returns>
        public IPAddress GetCentralUnitIPAddress()
        {
            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return new IPAddress(0);
            }

            MCModbusServiceMessageMeterGetIP getIP = new MCModbusServiceMessageMeterGetIP(int.MaxValue, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerIP answerIP = new MCModbusServiceMessageMeterAnswerIP(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getIP, answerIP, 5000, 5000))
            {
                // Same unpacking as for the NTP server address: the lowest byte of MeterIP becomes
                // the fourth octet.
                byte[] ipAddressBytes = new byte[4];
                uint ipAddress;
                ipAddress = answerIP.MeterIP;
                ipAddressBytes[3] = (System.Convert.ToByte((ipAddress >> 0) & 0x000000ff));
                ipAddress = ipAddress >> 8;
                ipAddressBytes[2] = (System.Convert.ToByte((ipAddress >> 0) & 0x000000ff));
                ipAddress = ipAddress >> 8;
                ipAddressBytes[1] = (System.Convert.ToByte((ipAddress >> 0) & 0x000000ff));
                ipAddress = ipAddress >> 8;
                ipAddressBytes[0] = (System.Convert.ToByte((ipAddress >> 0) & 0x000000ff));
                ipAddress = ipAddress >> 8;

                return new IPAddress(ipAddressBytes);
            }

            ShowConnectionError();
            return new IPAddress(0);
        }

        /// <summary>
        /// setze die ZE IP Adresse 
        /// </summary>
        /// <param name="IPAddress">die neue Adresse</param>
        public void SetCentralUnitIPAddress(IPAddress IPAddress)
        {
            // On a failed connection the method only shows the message and returns; nothing is
            // sent.
            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return;
            }

            // Same packing as in SetNTPServerIpAddress, with the first octet in the top byte.
            byte[] ipAddressBytes = IPAddress.GetAddressBytes();
            uint ipAddress = ipAddressBytes[0];

            ipAddress = (ipAddress << 8) + ipAddressBytes[1];
            ipAddress = (ipAddress << 8) + ipAddressBytes[2];
            ipAddress = (ipAddress << 8) + ipAddressBytes[3];


            MCModbusServiceMessageMeterSetIP setIP = new MCModbusServiceMessageMeterSetIP(int.MaxValue, ipAddress, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerIP answerIP = new MCModbusServiceMessageMeterAnswerIP(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(setIP, answerIP, 5000, 5000))
            {
                return;
            }

            ShowConnectionError();
            return;
        }



        /// <summary>
        /// holt die Zentraleinheiten SubnetMask
        /// </summary>
        /// <returns>Subnet Mask</returns>
        public IPAddress GetCentralUnitSubnetMask()
        {
            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return new IPAddress(0);
            }

            MCModbusServiceMessageMeterGetSubnetMask getIP = new MCModbusServiceMessageMeterGetSubnetMask(int.MaxValue, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerSubnetMask answerIP = new MCModbusServiceMessageMeterAnswerSubnetMask(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getIP, answerIP, 5000, 5000))
            {
                byte[] ipAddressBytes = new byte[4];
                uint ipAddress;
                // Unpacked like the IP address; for example 0xFFFFFF00 becomes the mask
                // 255.255.255.0.
                ipAddress = answerIP.MeterSubnetMask;
                ipAddressBytes[3] = (System.Convert.ToByte((ipAddress >> 0) & 0x000000ff));
                ipAddress = ipAddress >> 8;
                ipAddressBytes[2] = (System.Convert.ToByte((ipAddress >> 0) & 0x000000ff));
                ipAddress = ipAddress >> 8;
                ipAddressBytes[1] = (System.Convert.ToByte((ipAddress >> 0) & 0x000000ff));
                ipAddress = ipAddress >> 8;
                ipAddressBytes[0] = (System.Convert.ToByte((ipAddress >> 0) & 0x000000ff));
                ipAddress = ipAddress >> 8;

                return new IPAddress(ipAddressBytes);
            }

            ShowConnectionError();
            return new IPAddress(0);
        }

        /// <summary>
        /// setze die ZE Subnetwork Maske 
        /// </summary>
        /// <param name="SubnetMask">die neue Maske</param>
        public void SetCentralUnitSubnetMask(IPAddress SubnetMask)
        {
            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return;
            }

            byte[] ipAddressBytes = SubnetMask.GetAddressBytes();
            uint ipAddress = ipAddressBytes[0];

            ipAddress = (ipAddress << 8) + ipAddressBytes[1];
            ipAddress = (ipAddress << 8) + ipAddressBytes[2];
            ipAddress = (ipAddress << 8) + ipAddressBytes[3];


            MCModbusServiceMessageMeterSetSubnetMask setIP = new MCModbusServiceMessageMeterSetSubnetMask(int.MaxValue, ipAddress, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerSubnetMask answerIP = new MCModbusServiceMessageMeterAnswerSubnetMask(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(setIP, answerIP, 5000, 5000))
            {
                return;
            }

            ShowConnectionError();
            return;
        }

        /// <summary>
        /// holt die Zentraleinheiten Gateway
        /// </summary>
        /// <returns>Gateway</returns>
        public IPAddress GetCentralUnitGateway()
        {
            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return new IPAddress(0);
            }

            MCModbusServiceMessageMeterGetGateway getIP = new MCModbusServiceMessageMeterGetGateway(int.MaxValue, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerGateway answerIP = new MCModbusServiceMessageMeterAnswerGateway(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getIP, answerIP, 5000, 5000))
            {
                byte[] ipAddressBytes = new byte[4];
                uint gateway;

                // Unpacked with the same byte order as the IP address and the subnet mask.
                gateway = answerIP.MeterGateway;
                ipAddressBytes[3] = (System.Convert.ToByte((gateway >> 0) & 0x000000ff));
                gateway = gateway >> 8;
                ipAddressBytes[2] = (System.Convert.ToByte((gateway >> 0) & 0x000000ff));
                gateway = gateway >> 8;
                ipAddressBytes[1] = (System.Convert.ToByte((gateway >> 0) & 0x000000ff));
                gateway = gateway >> 8;
                ipAddressBytes[0] = (System.Convert.ToByte((gateway >> 0) & 0x000000ff));
                gateway = gateway >> 8;

                return new IPAddress(ipAddressBytes);
            }

            ShowConnectionError();
            return new IPAddress(0);
        }

        /// <summary>
        /// setze die ZE Gateway IP Adresse 
        /// </summary>
        /// <param name="Gateway">die neue Adresse</param>
        public void SetCentralUnitGateway(IPAddress Gateway)
        {
            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return;
            }

            byte[] ipAddressBytes = Gateway.GetAddressBytes();
            uint gateway = ipAddressBytes[0];

            gateway = (gateway << 8) + ipAddressBytes[1];
            gateway = (gateway << 8) + ipAddressBytes[2];
            gateway = (gateway << 8) + ipAddressBytes[3];


            MCModbusServiceMessageMeterSetGateway setIP = new MCModbusServiceMessageMeterSetGateway(int.MaxValue, gateway, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerGateway answerIP = new MCModbusServiceMessageMeterAnswerGateway(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(setIP, answerIP, 5000, 5000))
            {
                return;
            }

            ShowConnectionError();
            return;
        }

        /// <summary>
        /// Test ob der IP Config plausibel ist
        /// </summary>
        /// <param name="Gateway">die neue Adresse</param>
        public bool CheckIPConfigForPlausibility(IPAddress IPAddress, IPAddress SubnetMask, IPAddress Gateway, bool ShowPopupWindow)
        {
            // Packs IP address, mask and gateway with the first octet in the top byte, as the
            // setters do, so bit 31 is the top bit of the first octet and the loop below can walk
            // from the network end. Only IPv4 addresses give the four bytes read here.
            byte[] ipAddressBytes = IPAddress.GetAddressBytes();
            uint addrIP = ipAddressBytes[0];
            addrIP = (addrIP << 8) + ipAddressBytes[1];
            addrIP = (addrIP << 8) + ipAddressBytes[2];
            addrIP = (addrIP << 8) + ipAddressBytes[3];

            byte[] subnetAddressBytes = SubnetMask.GetAddressBytes();
            uint addrSubnetmask = subnetAddressBytes[0];
            addrSubnetmask = (addrSubnetmask << 8) + subnetAddressBytes[1];
            addrSubnetmask = (addrSubnetmask << 8) + subnetAddressBytes[2];
            addrSubnetmask = (addrSubnetmask << 8) + subnetAddressBytes[3];

            byte[] gatewayAddressBytes = Gateway.GetAddressBytes();
            uint addrGateway = gatewayAddressBytes[0];
            addrGateway = (addrGateway << 8) + gatewayAddressBytes[1];
            addrGateway = (addrGateway << 8) + gatewayAddressBytes[2];
            addrGateway = (addrGateway << 8) + gatewayAddressBytes[3];

            // IP Adresse prüfen
            // 0.0.0.0 und 255.0.0.0 sind ungültige IP Adressen
            // Bits der Subnetzmaske müssen lückenlos gesetzt sein
            // normalerweise müssen auch alle Bits der IP Adresse im Gateway
            // gesetzt sein, wobei 0.0.0.0 als Defaultwert intertretation wird

            bool SubnetMaskFlagClear = false;
            // Flags collected by the bit walk. A mask of 0 passes the walk, because its top bit
            // already sets SubnetMaskFlagClear and no 1 follows, so it is rejected by its own test
            // afterwards.
            bool SubnetMaskFlagWrongBit = false;
            bool GatewayFlagBitInvalid = false;
            // Walks bits 31 down to 0. While the mask bits are still 1 the walk is in the network
            // part, and a non-zero gateway must have the same bit as the IP address there. The
            // first 0 in the mask starts the host part, where any later 1 in the mask marks a gap.
            // Example: mask 0xFFFFFF00 turns clear at bit 7 and stays valid; 0xFF00FF00 turns
            // clear at bit 23, and its 1 at bit 15 sets SubnetMaskFlagWrongBit.
            for (int i = 31; i >= 0; i--)
            {
                uint ip_Bit;
                uint subnetMask_Bit;
                uint gateway_Bit;

                ip_Bit = (addrIP >> i) & 1;
                subnetMask_Bit = (addrSubnetmask >> i) & 1;
                gateway_Bit = (addrGateway >> i) & 1;

                if (SubnetMaskFlagClear)
                {
                    if (subnetMask_Bit == 1) SubnetMaskFlagWrongBit = true;
                }
                else
                {
                    if (subnetMask_Bit == 0) SubnetMaskFlagClear = true;
                    else if ( addrGateway != 0 )
                    {
                        // Example with mask 0xFFFFFF00: IP address 0x01020304 and gateway
                        // 0x01020301 agree on bits 31 to 8 and pass; gateway 0x01030301 differs at
                        // bit 16 and fails. A gateway of 0 skips this test completely.
                        if ( ip_Bit != gateway_Bit )  GatewayFlagBitInvalid = true;
                    }
                }
            }

            // Prüfung triffeweise
            // 1. IP Adresse:   = 0.0.0.0
            // 2. IP Adresse:   = 255.0.0.0
            // Subnetmaske:     ist undefiniert (nicht alle Bits gesetzt)
            // Subnetmaske:     ist undefiniert (gesetzte Bits nicht lückenlos)
            // Gateway:         ist undefiniert (IP Bits sind im Gateway auch gesetzt)

            if (   (addrIP == 0)
                || (addrIP == (255u << 24))
                || (addrSubnetmask == 0)
                || (SubnetMaskFlagWrongBit == true ) 
                || (GatewayFlagBitInvalid == true) )
            {
                // ShowPopupWindow only decides whether the dialog appears; the result is false
                // either way.
                if (ShowPopupWindow)
                {
                    MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_IP_CONFIG), SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                }
                return false;
            }

            return true;
        }



        /// <summary>
        /// setze IPAdressen in die ZE 
        /// </summary>
        /// <param name="IPAddress">die neue Adresse für das Gerät</param>
        /// <param name="SubnetMask">die neue Subnet Maske für das Gerät</param>
        /// <param name="Gateway">die neue- Gateway Adresse für das Gerät</param>
       
        public void SetCentralUnitIPConfig(IPAddress IPAddress, IPAddress SubnetMask, IPAddress Gateway)
        {
            // Writes IP address, mask and gateway in that order, each as its own request. The
            // first failed request shows a message and stops, so a failure can leave the unit with
            // a new address but its old mask or gateway. The values are not checked here;
            // CheckIPConfigForPlausibility is a separate call.
            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return;
            }

            byte[] ipAddressBytes = IPAddress.GetAddressBytes();
            uint addrIP = ipAddressBytes[0];
            addrIP = (addrIP << 8) + ipAddressBytes[1];
            addrIP = (addrIP << 8) + ipAddressBytes[2];
            addrIP = (addrIP << 8) + ipAddressBytes[3];

            byte[] subnetAddressBytes = SubnetMask.GetAddressBytes();
            uint addrSubnetmask = subnetAddressBytes[0];
            addrSubnetmask = (addrSubnetmask << 8) + subnetAddressBytes[1];
            addrSubnetmask = (addrSubnetmask << 8) + subnetAddressBytes[2];
            addrSubnetmask = (addrSubnetmask << 8) + subnetAddressBytes[3];

            byte[] gatewayAddressBytes = Gateway.GetAddressBytes();
            uint addrGateway = gatewayAddressBytes[0];
            addrGateway = (addrGateway << 8) + gatewayAddressBytes[1];
            addrGateway = (addrGateway << 8) + gatewayAddressBytes[2];
            addrGateway = (addrGateway << 8) + gatewayAddressBytes[3];


            #region IP

            MCModbusServiceMessageMeterSetIP       setIP = new MCModbusServiceMessageMeterSetIP      (int.MaxValue, addrIP, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerIP answerIP = new MCModbusServiceMessageMeterAnswerIP(m_ErrorCollector);


            if(!m_SensorInterface.CallSensor(setIP, answerIP, 5000, 5000))
            {
                ShowConnectionError();
                return;
            }

            #endregion

            #region SubnetMask

            MCModbusServiceMessageMeterSetSubnetMask       setSubnetMask = new MCModbusServiceMessageMeterSetSubnetMask(int.MaxValue, addrSubnetmask, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerSubnetMask answerSubnetMask = new MCModbusServiceMessageMeterAnswerSubnetMask(m_ErrorCollector);

            if(!m_SensorInterface.CallSensor(setSubnetMask, answerSubnetMask, 5000, 5000))
            {
                ShowConnectionError();
                return;
            }

            #endregion

            #region Gateway

            MCModbusServiceMessageMeterSetGateway       setGateway = new MCModbusServiceMessageMeterSetGateway(int.MaxValue, addrGateway, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerGateway answerGateway = new MCModbusServiceMessageMeterAnswerGateway(m_ErrorCollector);

            if(!m_SensorInterface.CallSensor(setGateway, answerGateway, 5000, 5000))
            {
                ShowConnectionError();
                return;
            }

            #endregion
        }


        /// <summary>
        /// holt die MAC der Zentraleinheit
        /// </summary>
        /// <returns>MAC der Zentraleinheit</returns>
        public string GetCentralUnitMacAddress()
        {
            // Returns the string "0" when the connection or the request fails.
            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return "0";
            }

            MCModbusServiceMessageMeterGetMAC getMAC = new MCModbusServiceMessageMeterGetMAC(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerMAC answerMAC = new MCModbusServiceMessageMeterAnswerMAC(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getMAC, answerMAC, 5000, 5000))
            {
                // The MAC arrives in the low six bytes of a ulong and is unpacked with the lowest
                // byte last. BitConverter.ToString then joins the bytes as hyphen-separated hex,
                // so 0x010203040506 gives "01-02-03-04-05-06".
                byte[] macAsBytes = new byte[6];
                ulong mac;

                mac = answerMAC.MeterMAC;
                macAsBytes[5] = (System.Convert.ToByte((mac >> 0) & 0x00000000000000ff));
                mac = mac >> 8;
                macAsBytes[4] = (System.Convert.ToByte((mac >> 0) & 0x00000000000000ff));
                mac = mac >> 8;
                macAsBytes[3] = (System.Convert.ToByte((mac >> 0) & 0x00000000000000ff));
                mac = mac >> 8;
                macAsBytes[2] = (System.Convert.ToByte((mac >> 0) & 0x00000000000000ff));
                mac = mac >> 8;
                macAsBytes[1] = (System.Convert.ToByte((mac >> 0) & 0x00000000000000ff));
                mac = mac >> 8;
                macAsBytes[0] = (System.Convert.ToByte((mac >> 0) & 0x00000000000000ff));
                mac = mac >> 8;
                
                return BitConverter.ToString(macAsBytes);
            }

            ShowConnectionError();
            return "0";
        }

        /// <summary>
        /// holt die Seriennummer der Zentraleinheit
        /// </summary>
        /// <returns>Seriennummer der Zentraleinheit</returns>
        public int GetCentralUnitSerialNumber()
        {
            if(!ConnectToSensor()) // SN funktioniert nur für CU
            {
                ShowConnectionError();
                return 0;
            }

            // 0 is returned on either kind of failure, after a message box.
            MCModbusServiceMessageMeterGetSerialNumber getNumber = new MCModbusServiceMessageMeterGetSerialNumber(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerSerialNumber getAnswer = new MCModbusServiceMessageMeterAnswerSerialNumber(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getNumber, getAnswer, 5000, 5000))
            {
                return getAnswer.SerialNumber;
            }

            ShowConnectionError();
            return 0;
        }



        /// <summary>
        /// Holt die Modbus ID aus der ZE oder einem Sensor. 
        /// </summary>
        /// <param name="SerialNumber">Seriennummer des Gerätes</param>
        /// <returns>Modbus ID</returns>
        public int GetModbusIDNumber(int SerialNumber)
        {
            // The serial number passed into the request picks the device that answers, the central
            // unit or a sensor. 0 is returned on failure.
            if(!ConnectToSensor()) 
            {
                ShowConnectionError();
                return 0;
            }

            MCModbusServiceMessageMeterGetModbusID getNumber = new MCModbusServiceMessageMeterGetModbusID(SerialNumber, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerModbusID getAnswer = new MCModbusServiceMessageMeterAnswerModbusID(m_ErrorCollector);

            if (m_SensorInterface.CallSensor(getNumber, getAnswer, 5000, 5000))
            {
                return getAnswer.ModbusID;
            }

            ShowConnectionError();
            return 0;
        }

        /// <summary>
        /// Setzt die Modbus ID in der ZE oder einem Sensor
        /// </summary>
        /// <param name="Number">Nummer der Modbus ID</param>
        /// <param name="SerialNumber">Seriennummer einer Komponente</param>
        public void SetModbusIDNumber(int Number, int SerialNumber)
        {
            if (!ConnectToSensor())
            {
                ShowConnectionError();
            }

            // The message carries the target serial number and the new ID. Only whether an answer
            // arrived is checked, not its content.
            MCModbusServiceMessageMeterSetModbusID setNumber = new MCModbusServiceMessageMeterSetModbusID(SerialNumber, Number, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerModbusID setAnswer = new MCModbusServiceMessageMeterAnswerModbusID(m_ErrorCollector);

            if (m_SensorInterface.CallSensor(setNumber, setAnswer, 5000, 5000))
            {
                return;
            }

            ShowConnectionError();
            return;
        }


        /// <summary>
        /// holt den Datecode der Zentraleinheit
        /// </summary>
        /// <returns>Datecode der Zentraleinheit</returns>
        public object GetCentralUnitDateCode()
        {
            // The date code is passed back as an object; null means the read failed.
            if(!ConnectToSensor()) 
            {
                ShowConnectionError();
                return null;
            }

            MCModbusServiceMessageMeterGetDate getDate = new MCModbusServiceMessageMeterGetDate(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerDate answerDate = new MCModbusServiceMessageMeterAnswerDate(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getDate, answerDate, 5000, 5000))
            {
                return answerDate.DateCode;
            }

            ShowConnectionError();
            return null;
        }


        /// <summary>
        /// holt die ArticleNumber der Zentraleinheit
        /// </summary>
        /// <returns>ArticleNumber der Zentraleinheit</returns>
        public string GetCentralUnitArticleNumber()
        {
            // Returns an empty string on failure, after a message box.
            if(!ConnectToSensor()) 
            {
                ShowConnectionError();
                return "";
            }

            MCModbusServiceMessageMeterGetArticle getArticle = new MCModbusServiceMessageMeterGetArticle(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerArticle answerArticle = new MCModbusServiceMessageMeterAnswerArticle(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getArticle, answerArticle, 5000, 5000))
            {
                GetCentralUnitHardwareProvider();

                // Translates the raw article number for the provider that the unit reports. When
                // the provider query fails it yields 0, which makes GetExternalArticleNumber
                // return the raw number unchanged.
                return GetExternalArticleNumber(GetCentralUnitHardwareProvider(), answerArticle.GetArticle());
            }

            ShowConnectionError();
            return "";
        }


        /// <summary>
        /// holt die Softwareversion der Zentraleinheit
        /// </summary>
        /// <returns>Softwareversion der Zentraleinheit</returns>
        public string GetCentralUnitSoftwareVersion()
        {
            // An empty string on failure; CheckVersionFeatureUpToDate relies on that string
            // failing its number conversion.
            if(!ConnectToSensor()) 
            {
                ShowConnectionError();
                return "";
            }

            MCModbusServiceMessageMeterGetSoftwareVersion getSoftwareVersion = new MCModbusServiceMessageMeterGetSoftwareVersion(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerSoftwareVersion answeSoftwareVersion = new MCModbusServiceMessageMeterAnswerSoftwareVersion(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getSoftwareVersion, answeSoftwareVersion, 5000, 5000))
            {
                return answeSoftwareVersion.GetVersion();
            }

            ShowConnectionError();
            return "";
        }

        /// <summary>
        /// holt die Firmwareversion der Zentraleinheit
        /// </summary>
        /// <returns>Firmwareversion der Zentraleinheit</returns>
        public string GetCentralUnitFirmwareVersion()
        {
            // Returns an empty string on failure, after a message box.
            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return "";
            }

            MCModbusServiceMessageMeterGetFirmwareVersion getFirmwareVersion = new MCModbusServiceMessageMeterGetFirmwareVersion(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerFirmwareVersion answerFirmwareVersion = new MCModbusServiceMessageMeterAnswerFirmwareVersion(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getFirmwareVersion, answerFirmwareVersion, 5000, 5000))
            {
                return answerFirmwareVersion.GetVersion();
            }

            ShowConnectionError();
            return "";
        }


        /// <summary>
        /// holt die Konfiguration version der Zentraleinheit
        /// </summary>
        /// <returns>Konfigurationsversion der Zentraleinheit</returns>
        public int GetCentralUnitConfigVersion()
        {
            // 0 is returned on either kind of failure, after a message box.
            if(!ConnectToSensor()) 
            {
                ShowConnectionError();
                return 0;
            }

            MCModbusServiceMessageMeterGetConfigVersion getConfigVersion = new MCModbusServiceMessageMeterGetConfigVersion(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerConfigVersion answerConfigVersion = new MCModbusServiceMessageMeterAnswerConfigVersion(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getConfigVersion, answerConfigVersion, 5000, 5000))
            {
                return answerConfigVersion.ConfigVersion;
            }

            ShowConnectionError();
            return 0;
        }

        /// <summary>
        /// holt den BoardType der Zentraleinheit
        /// </summary>
        /// <returns>BoardType der Zentraleinheit.</returns>
        public int GetCentralUnitBoardType()
        {
            // 0 is returned on either kind of failure, after a message box.
            if(!ConnectToSensor()) 
            {
                ShowConnectionError();
                return 0;
            }

            MCModbusServiceMessageMeterGetBoardType getBoardType = new MCModbusServiceMessageMeterGetBoardType(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerBoardType answerBoardType = new MCModbusServiceMessageMeterAnswerBoardType(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getBoardType, answerBoardType, 5000, 5000))
            {
                return answerBoardType.BoardType;
            }

            ShowConnectionError();
            return 0;
        }


        /// <summary>
        /// setzt die VerzögerungsZeit für modbus 
        /// </summary>
        /// <param name="SerialResponseDelay">Verzögerungszeit. Range 0..500ms</param>
        public void SetSerialResponseDelay(int SerialResponseDelay)
        {
            if(!ConnectToSensor()) 
            {
                ShowConnectionError();
            }

            // The delay is sent as given; the 0 to 500 ms range named in the summary is not
            // checked here.
            MCModbusServiceMessageMeterSetSerialResponseDelay setSerialResponse = new MCModbusServiceMessageMeterSetSerialResponseDelay(SerialResponseDelay, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerSerialResponseDelay answerSerialResponse = new MCModbusServiceMessageMeterAnswerSerialResponseDelay(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(setSerialResponse, answerSerialResponse, 5000, 5000))
            {
                return;
            }

            ShowConnectionError();
            return;
        }

        /// <summary>
        /// holt die VerzögerungsZeit für modbus 
        /// </summary>
        /// <returns>Verzögerungszeit in [ms]. Range 0..500ms</returns>
        public int GetSerialResponseDelay()
        {
            // 0 is returned on either kind of failure, after a message box.
            if(!ConnectToSensor()) 
            {
                ShowConnectionError();
                return 0;
            }

            MCModbusServiceMessageMeterGetSerialResponseDelay getSerialResponse = new MCModbusServiceMessageMeterGetSerialResponseDelay(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerSerialResponseDelay answerSerialResponse = new MCModbusServiceMessageMeterAnswerSerialResponseDelay(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getSerialResponse, answerSerialResponse, 5000, 5000))
            {
                return answerSerialResponse.SerialResponseDelay;
            }

            ShowConnectionError();
            return 0;
        }

        /// <summary>
        /// sets serial parameters for Modbus RTU Server 
        /// </summary>
        /// <param name="Baudrate">serial baudrate</param>
        /// <param name="Parity">serial parity</param>
        /// <param name="Stopbits">serial number of stop bits</param>
        public void SetSerialConfig(MCModbusServiceMessageMeterIdentification.T_Baudrate Baudrate, MCModbusServiceMessageMeterIdentification.T_Parity Parity, MCModbusServiceMessageMeterIdentification.T_Stopbits Stopbits)
        {
            if(!ConnectToSensor()) 
            {
                ShowConnectionError();
            }

            // "V1.04.010" is compared as 104010. When the check fails, CheckVersionFeatureUpToDate
            // has already shown the explanation, and nothing is sent.
            if(!CheckVersionFeatureUpToDate("V1.04.010", 0))
            {
                return;
            }

            MCModbusServiceMessageMeterSetSerialConfig setSerialConfig = new MCModbusServiceMessageMeterSetSerialConfig(Baudrate, Parity, Stopbits, m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerSerialConfig answerSerialConfig = new MCModbusServiceMessageMeterAnswerSerialConfig(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(setSerialConfig, answerSerialConfig, 5000, 5000))
            {
                return;
            }

            ShowConnectionError();
            return;
        }

        /// <summary>
        /// get serial parameters for Modbus RTU Server 
        /// </summary>
        /// <param name="Baudrate">serial baudrate</param>
        /// <param name="Parity">serial parity</param>
        /// <param name="Stopbits">serial number of stop bits</param>
        public bool GetSerialConfig(out MCModbusServiceMessageMeterIdentification.T_Baudrate Baudrate, out MCModbusServiceMessageMeterIdentification.T_Parity Parity, out MCModbusServiceMessageMeterIdentification.T_Stopbits Stopbits)
        {
            // Preset so that all three out parameters have a value on every return path, including
            // the connection failure.
            Baudrate = default(MCModbusServiceMessageMeterIdentification.T_Baudrate);
            Parity = default(MCModbusServiceMessageMeterIdentification.T_Parity);
            Stopbits = default(MCModbusServiceMessageMeterIdentification.T_Stopbits);

            if(!ConnectToSensor()) 
            {
                ShowConnectionError();
                return false;
            }

            // For a unit that fails the version check, no request is sent. Fixed values of 19200
            // baud, even parity and two stop bits are returned, and the method still reports
            // success.
            if(!CheckVersionFeatureUpToDate("V1.04.010", 0))
            {
                Baudrate = MCModbusServiceMessageMeterIdentification.T_Baudrate.Baudrate_19200;
                Parity = MCModbusServiceMessageMeterIdentification.T_Parity.Parity_even;
                Stopbits = MCModbusServiceMessageMeterIdentification.T_Stopbits.Stopbits_two;
                return true;
            }


            MCModbusServiceMessageMeterGetSerialConfig getSerialConfig = new MCModbusServiceMessageMeterGetSerialConfig(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerSerialConfig encSerialConfig = new MCModbusServiceMessageMeterAnswerSerialConfig(m_ErrorCollector);

            // Only a real answer overwrites the defaults; a missing answer shows the connection
            // error and returns false.
            if(m_SensorInterface.CallSensor(getSerialConfig, encSerialConfig, 5000, 5000))
            {
                Baudrate = encSerialConfig.SerialBaud;
                Parity = encSerialConfig.Parity;
                Stopbits = encSerialConfig.Stopbits;

                return true;
            }

            ShowConnectionError();
            return false;
        }


        /// <summary>
        /// holt die BoardVersion der Zentraleinheit
        /// </summary>
        /// <returns>BoardVersion der Zentraleinheit.</returns>
        public int GetCentralUnitBoardVersion()
        {
            if(!ConnectToSensor()) 
            {
                ShowConnectionError();
                return 0;
            }

            MCModbusServiceMessageMeterGetBoardVersion getBoardVersion = new MCModbusServiceMessageMeterGetBoardVersion(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerBoardVersion answerBoardVersion = new MCModbusServiceMessageMeterAnswerBoardVersion(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getBoardVersion, answerBoardVersion, 5000, 5000))
            {
                return answerBoardVersion.BoardVersion;
            }

            ShowConnectionError();
            return 0;
        }

        /// <summary>
        /// holt den Hersteller der Zentraleinheit
        /// </summary>
        /// <returns>Hersteller der internen Hardware</returns>
        public int GetCentralUnitHardwareProvider()
        {
            // Returns 0 on failure, which GetExternalArticleNumber treats as the provider that
            // keeps article numbers unchanged.
            if (!ConnectToSensor())
            {
                ShowConnectionError();
                return 0;
            }

            MCModbusServiceMessageMeterGetHardwareProvider getBoardProvider = new MCModbusServiceMessageMeterGetHardwareProvider(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerHardwareProvider answerBoardProvider = new MCModbusServiceMessageMeterAnswerHardwareProvider(m_ErrorCollector);

            if (m_SensorInterface.CallSensor(getBoardProvider, answerBoardProvider, 5000, 5000))
            {
                return answerBoardProvider.HardwareProvider;
            }

            ShowConnectionError();
            return 0;
        }


        /// <summary>
        /// Startet die CU Software neu
        /// </summary>
        public void ResetCentralUnit()
        {
            if(!ConnectToSensor()) 
            {
                ShowConnectionError();
            }

            // Asks the central unit to restart its software; a missing answer shows the connection
            // error.
            MCModbusServiceMessageMeterResetCentralUnit resetCentralUnit = new MCModbusServiceMessageMeterResetCentralUnit(m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerResetCentralUnit answerResetCentralUnit = new MCModbusServiceMessageMeterAnswerResetCentralUnit(m_ErrorCollector);

            if(m_SensorInterface.CallSensor(resetCentralUnit, answerResetCentralUnit, 5000, 5000))
            {
                return;
            }

            ShowConnectionError();
            return;
        }

        #endregion

        /// <summary>
        /// The shared failure dialog: the access-error text followed by IDSTring, so the user sees
        /// which Modbus ID or IP address failed.
        /// </summary>
        private void ShowConnectionError()
        {
            MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_ACCESS) + this.IDSTring, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
        }

        /// <summary>
        /// Connects, then sends a message built by the caller and fills the caller's answer object.
        /// SilentMode suppresses both failure dialogs, but the result still says whether it worked.
        /// The sensor update uses it in silent mode for the flash-protection step and only logs the
        /// outcome.
        /// </summary>
        public bool ProcessTransparentDiagnosisMessage(MCModbusMessage SendMessage,
                                                       MCModbusMessage ReceiveMessage,
                                                       bool SilentMode)
        {
            if(!ConnectToSensor())
            {
                if(!SilentMode)
                {
                    ShowConnectionError();
                }
                return false;
            }

            if(this.m_SensorInterface.CallSensor(SendMessage, ReceiveMessage, 5000, 5000))
            {
                return true;
            }

            if(!SilentMode)
            {
                ShowConnectionError();
            }
            return false;
        }

        /// <summary>
        /// Lädt, der .dat datei entsprechend auf das Zielboard in den Sensor
        /// </summary>
        /// <param name="BoardType">Viele file boardtype</param>
        /// <param name="CheckSum">Checksum in datei</param>
        /// <param name="SoftwareKey">SoftwareKey in datei</param>
        /// <param name="VersionElements">Versionsstring als array von uints</param>
        /// <param name="Data">Array mit Daten </param>
        /// <returns>Erfolgreich</returns>
        public bool LoadNewSoftware(int BoardType,
                                    uint CheckSum,
                                    uint SoftwareKey,
                                    uint[] VersionElements,
                                    byte[] Data,
                                    SSTConfigurationSensor ConfigurationSensor)
        {
            // Updates one sensor's firmware through the central unit in this order: switch the
            // central unit to update mode, reset the sensor and reach its loader, check board type
            // and firmware version, ask the user, reset again, send checksum and key, start the
            // upload, stream the data, then return the central unit to measuring mode and request
            // flash protection. MAXTRIES limits the rounds spent reaching the loader.
            const int MAXTRIES = 5;

            // Names the central unit and the sensor for error dialogs. For example, Modbus ID 3
            // with sensor ID 2 and serial number 1234 gives "3 / 2(1234)". Connection kinds other
            // than Modbus and TCP leave it empty.
            string identString = "";

            switch(m_SystemConfiguration.SensorConnection)
            {
                case T_SensorConnection.Modbus:
                    identString = m_SystemConfiguration.ModbusID.ToString() + " / " + ConfigurationSensor.SensorID + "(" + ConfigurationSensor.SerialNumber + ")";
                    break;
                case T_SensorConnection.TCP:
                    identString = m_SystemConfiguration.IPAdresse + " / " + ConfigurationSensor.SensorID + "(" + ConfigurationSensor.SerialNumber + ")";
                    break;
            }

            //********** connect to sensor

            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return false;
            }

            //********** requests loader mode

            if(!SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeUpdate))
            {
                ShowConnectionError();
                return false;
            }

            //********** connect to sensor loader
            string oldversion = "";
            int RetryCounter = MAXTRIES;
            bool LoaderOK = false;
            MCModbusServiceMessageSensorReset resetSensor = null;

            // Each round resets the sensor, waits one second and asks for its software version;
            // the null answer object means no reply is read to the reset. ConnectToSensorLoader
            // returns false after asking a running application to switch to the loader, so a
            // sensor that starts in its application needs at least two rounds. Setting
            // RetryCounter to 0 ends the loop as soon as the loader answers.
            while(RetryCounter > 0)
            {
                RetryCounter--;

                resetSensor = new MCModbusServiceMessageSensorReset(this.m_ErrorCollector);
                resetSensor.SensorID = ConfigurationSensor.SensorID;
                this.m_SensorInterface.CallSensor(resetSensor, null, 5000, 5000);
                Thread.Sleep(1000);

                LoaderOK = ConnectToSensorLoader(ConfigurationSensor, out oldversion);

                if(LoaderOK)
                {
                    RetryCounter = 0;
                }
            }

            // After five failed rounds, the user is told and the central unit goes back to
            // measuring mode.
            if(!LoaderOK)
            {
                MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_LOADER_ACCESS) + identString, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                return false;
            }

            //********** Checks boardtype

            MCModbusServiceMessageSensorGetBoardInfo getBoardInfo = new MCModbusServiceMessageSensorGetBoardInfo(this.m_ErrorCollector);
            getBoardInfo.SensorID = ConfigurationSensor.SensorID;
            MCModbusServiceMessageSensorAnswerBoardInfo encBoardType = new MCModbusServiceMessageSensorAnswerBoardInfo(this.m_ErrorCollector);

            if(!this.m_SensorInterface.CallSensor(getBoardInfo, encBoardType, 5000, 5000))
            {
                ShowConnectionError();
                return false;
            }

            // A board type mismatch asks the sensor to switch its application type, puts the
            // central unit back into measuring mode, logs both board types and tells the user.
            if(encBoardType.BoardType != BoardType)
            {
                MCModbusServiceMessageSensorSwitchApplicationType switchApplicationType = new MCModbusServiceMessageSensorSwitchApplicationType(this.m_ErrorCollector);
                switchApplicationType.SensorID = ConfigurationSensor.SensorID;
                this.m_SensorInterface.CallSensor(switchApplicationType, null, 5000, 5000);

                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                this.m_ErrorCollector.AddWarning("Board type in file (" + BoardType + ") is different to board type (" + encBoardType.BoardType + ")");
                
                MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.WRONGBOARDTYPE) + identString, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));

                return false;
            }

            //********** Checks versions

            MCModbusServiceMessageSensorGetFirmwareVersion getFirmwareVersion = new MCModbusServiceMessageSensorGetFirmwareVersion(this.m_ErrorCollector);
            getFirmwareVersion.SensorID = ConfigurationSensor.SensorID;
            MCModbusServiceMessageSensorAnswerFirmwareVersion encgetFirmwareVersion = new MCModbusServiceMessageSensorAnswerFirmwareVersion(this.m_ErrorCollector);

            if(!this.m_SensorInterface.CallSensor(getFirmwareVersion, encgetFirmwareVersion, 5000, 5000))
            {
                ShowConnectionError();
                return false;
            }

            // The firmware version string is split at dots, and each part has its leading letters
            // removed before conversion, so "V2.01.003" gives 2, 1 and 3. Only the first part is
            // compared: a major version below 2 ends the update.
            string[] elements = encgetFirmwareVersion.GetVersion().Split('.');
            // VersionElements, taken from the file, must have exactly three parts; they feed the
            // confirmation text and the upload start message.
            if(VersionElements.Length != 3)
            {
                this.m_ErrorCollector.AddWarning(new ECTextEntry("Version attribute has wrong format (" + encgetFirmwareVersion.GetVersion() + ")"));
                return false;
            }

            uint[] firmwareVersion = new uint[3];
            for(int i = 0; i < 3; i++)
            {
                firmwareVersion[i] = System.Convert.ToUInt32(Regex.Replace(elements[i], "^[a-zA-Z]*", ""));
            }

            if(firmwareVersion[0] < 2)
            {
                MCModbusServiceMessageSensorSwitchApplicationType switchApplicationType = new MCModbusServiceMessageSensorSwitchApplicationType(this.m_ErrorCollector);
                switchApplicationType.SensorID = ConfigurationSensor.SensorID;
                this.m_SensorInterface.CallSensor(switchApplicationType, null, 5000, 5000);

                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                this.m_ErrorCollector.AddWarning("Firmware is outdated (" + encgetFirmwareVersion.GetVersion() + ").");

                MessageBox.Show(SSTUserTextManager.UserText.GetFormatedText((SSTUserTextManager.ID.ERROR_OLDFIRMWAREVERSION), identString, null, null, null), SSTUserTextManager.UserText.GetText(GlobalTextID.Error));

                return false;
            }

            // The confirmation dialog shows the version read from the sensor loader next to the
            // version built from the file. Any answer other than Yes switches the sensor's
            // application type, returns the central unit to measuring mode and ends the update.
            string newversion = MCModbusServiceMessage.CreateVersionString(VersionElements[0], VersionElements[1], VersionElements[2]);

            DialogResult result = MessageBox.Show(string.Format("{0}: {1}{2}{3}: {4}{2}{5}", BCUserTextManager.UserTextManager.GetText(SSTUserTextManager.ID.CURRENTVERSION), oldversion, Environment.NewLine, BCUserTextManager.UserTextManager.GetText(SSTUserTextManager.ID.NEWVERSION), newversion, BCUserTextManager.UserTextManager.GetText(SSTUserTextManager.ID.REPLACE)),
                                                  SSTUserTextManager.UserText.GetText(GlobalTextID.Error),
                                                  MessageBoxButtons.YesNo);

            if(result != DialogResult.Yes)
            {
                MCModbusServiceMessageSensorSwitchApplicationType switchApplicationType = new MCModbusServiceMessageSensorSwitchApplicationType(this.m_ErrorCollector);
                switchApplicationType.SensorID = ConfigurationSensor.SensorID;
                this.m_SensorInterface.CallSensor(switchApplicationType, null, 5000, 5000);

                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                return false;
            }

            //********** reset sensor so it stays
            
            resetSensor = new MCModbusServiceMessageSensorReset(this.m_ErrorCollector);
            resetSensor.SensorID = ConfigurationSensor.SensorID;
            this.m_SensorInterface.CallSensor(resetSensor, null, 5000, 5000);
            Thread.Sleep(1000);

            //********** send checksum

            MCModbusServiceMessageSensorIsSoftwareValid isSoftwareValid = new MCModbusServiceMessageSensorIsSoftwareValid(MCModbusServiceMessageSensorLoader.T_ValidationType.CheckSum, (int)CheckSum, this.m_ErrorCollector);
            isSoftwareValid.SensorID = ConfigurationSensor.SensorID;
            MCModbusServiceMessageSensorSoftwareValid softwareValid = new MCModbusServiceMessageSensorSoftwareValid(this.m_ErrorCollector);

            if(!this.m_SensorInterface.CallSensor(isSoftwareValid, softwareValid, 5000, 5000))
            {
                ShowConnectionError();

                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                return false;
            }

            //********** send key
            isSoftwareValid = new MCModbusServiceMessageSensorIsSoftwareValid(MCModbusServiceMessageSensorLoader.T_ValidationType.SoftwareKey, (int)SoftwareKey, this.m_ErrorCollector);
            isSoftwareValid.SensorID = ConfigurationSensor.SensorID;
            softwareValid = new MCModbusServiceMessageSensorSoftwareValid(this.m_ErrorCollector);

            if(!this.m_SensorInterface.CallSensor(isSoftwareValid, softwareValid, 5000, 5000))
            {
                ShowConnectionError();

                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                return false;
            }

            //********** start data upload
            MCModbusServiceMessageSensorStartSoftwareUpload startSoftwareUpload = new MCModbusServiceMessageSensorStartSoftwareUpload(m_ErrorCollector);
            startSoftwareUpload.SensorID = ConfigurationSensor.SensorID;
            MCModbusServiceMessageSensorAnswerSoftwareUpload encStartSoftwareUpload = new MCModbusServiceMessageSensorAnswerSoftwareUpload(m_ErrorCollector);

            // The version from the file travels with the start request, one element per field.
            startSoftwareUpload.SoftwareVersionFirstValue = VersionElements[0];
            startSoftwareUpload.SoftwareVersionSecondValue = VersionElements[1];
            startSoftwareUpload.SoftwareVersionThirdValue = VersionElements[2];

            if(!this.m_SensorInterface.CallSensor(startSoftwareUpload, encStartSoftwareUpload, 5000, 5000))
            {
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                ShowConnectionError();
                return false;
            }

            // Status 1 and status 2 of the start answer are the two refusal cases handled here,
            // each with its own text; any other value lets the upload go ahead.
            if(encStartSoftwareUpload.Status == 1)
            {
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                this.m_ErrorCollector.AddWarning(new ECTextEntry("Received error flag from realtime software when starting download"));
                MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_SOFTWAREDOWNLOAD) + identString, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                return false;
            }

            if(encStartSoftwareUpload.Status == 2)
            {
                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                this.m_ErrorCollector.AddWarning(new ECTextEntry("Software is not valid for this device."));
                MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_SOFTWARE_INVALID) + identString, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                return false;
            }

            // Daten blockweise senden
            int actualSize = 0;
            // actualSize is the offset of the next byte not yet sent. SetCodeData fills the
            // message from that offset and returns the new offset, so the loop ends once all of
            // Data has been packed. An empty Data skips the loop and ends in the
            // missing-finish-flag error below.
            int fullSize = Data.Length;
            // Sequence numbers run from 0 to 63 and wrap, because the number is masked with 0x3F
            // after each block.
            uint sequenceID = 0;

            MCModbusServiceMessageSensorSetUploadData encSetUploadData = new MCModbusServiceMessageSensorSetUploadData(this.m_ErrorCollector);
            MCModbusServiceMessageSensorAnswerUploadData encAnswerUploadData = new MCModbusServiceMessageSensorAnswerUploadData(this.m_ErrorCollector);

            int oldPercent = 0;

            while(actualSize < fullSize)
            {
                // The same message objects are reused for every block; each pass rewrites the
                // sensor ID, the sequence number and the data.
                encSetUploadData.DataMessageSensorID = ConfigurationSensor.SensorID;
                encSetUploadData.SequenceID = sequenceID;                 
                actualSize = encSetUploadData.SetCodeData(Data, actualSize);

                int retries = 3;
                bool messageSuccess = false;
                uint statusFlag = 0;

                // Each block gets up to three tries. A missing answer disconnects and reconnects
                // the interface before the next try.
                while(retries > 0 && !messageSuccess)
                {
                    if(this.m_SensorInterface.CallSensor(encSetUploadData, encAnswerUploadData, 5000, 5000))
                    {
                        // The answer packs two fields into SequenceID: bits 6 and 7 hold a status
                        // flag and bits 0 to 5 a sequence number. Example: 0x85 gives flag 2 and
                        // sequence 5. Flag 2 echoing the sequence just sent asks for the same
                        // block again and uses up a try; any flag other than 2 accepts the block.
                        statusFlag = (encAnswerUploadData.SequenceID & 0xc0) >> 6;
                        if(statusFlag == 0x02)
                        {
                            if((encAnswerUploadData.SequenceID & 0x3f) == sequenceID)
                            {
                                this.m_ErrorCollector.AddWarning(new ECTextEntry("Received retry request for sequece id: " + (encAnswerUploadData.SequenceID & 0x3f)));
                                retries--;
                                continue;
                            }

                            this.m_ErrorCollector.AddWarning(new ECTextEntry("Received wrong sequence ID (" + (encAnswerUploadData.SequenceID & 0x3f) + " instead of " + sequenceID + ")"));

                            // The distance between the echoed and the sent sequence number is
                            // folded into the range -32 to 32, so a wrap counts as a small step.
                            // Example: sent 62 and echoed 1 gives -61, plus 64 is 3; the device is
                            // ahead, so the block counts as delivered with the flag cleared. Sent
                            // 1 and echoed 62 gives 61, minus 64 is -3, and a try is used up.
                            int diff = (((int)encAnswerUploadData.SequenceID) & 0x3f) - (int)sequenceID;

                            if(diff > 32)
                            {
                                diff -= 64;
                                this.m_ErrorCollector.AddWarning(new ECTextEntry("C1"));
                            }
                            else if(diff < -32)
                            {
                                diff += 64;
                                this.m_ErrorCollector.AddWarning(new ECTextEntry("C2"));
                            }
                            if(diff > 0)
                            {
                                messageSuccess = true;
                                statusFlag = 0;
                                continue;
                            }

                            // A sequence at or behind the one sent uses up one of the retries.
                            retries--;
                            continue;
                        }

                        // No retry request: the flag (0, 1 or 3) is kept and judged after the
                        // loop.
                        messageSuccess = true;
                        break;
                    }

                    // Reached only when CallSensor failed; every answered case leaves this pass
                    // through continue or break above.
                    this.m_SensorInterface.Disconnect();
                    this.m_SensorInterface.Connect();

                    this.m_ErrorCollector.AddWarning(new ECTextEntry("Received no answer to command"));
                    retries--;
                }

                // After three unsuccessful tries the central unit goes back to measuring mode and
                // the update is abandoned.
                if(!messageSuccess)
                {
                    SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                    this.m_ErrorCollector.AddWarning(new ECTextEntry("Error during software download"));
                    MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_SOFTWAREDOWNLOAD) + identString, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));

                    return false;
                }

                // Flag 1 is the device's error flag and ends the update; flag 3 is the finish flag
                // after the last block; flag 0 goes on to the next block.
                switch((int)statusFlag)
                {
                    case 1:
                    {
                        SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                        this.m_ErrorCollector.AddWarning(new ECTextEntry("Received error flag from realtime software during download"));
                        MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_SOFTWAREDOWNLOAD) + identString, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                        return false;
                    }
                    case 2:
                    {
                        SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                        this.m_ErrorCollector.AddWarning(new ECTextEntry("Received error flag from realtime software during download"));
                        MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_SOFTWAREDOWNLOAD) + identString, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));

                        return false;
                    }
                    case 3:
                    {
                        // The percentage has not counted the last block yet, so 100 % is reported
                        // here.
                        if(oldPercent < 100)
                        {
                            if(UploadProgress != null)
                            {
                                UploadProgress(100);
                            }
                        }

                        // Only after the central unit is back in measuring mode, and after a 500
                        // ms pause, is flash protection requested for the sensor.
                        SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

                        Thread.Sleep(500);


                        //Flash Protection
                        MCModbusServiceMessageSensorSetFlashProtection setFlashProtection = new MCModbusServiceMessageSensorSetFlashProtection(m_ErrorCollector);

                        setFlashProtection.SensorID = ConfigurationSensor.SensorID;
                        MCModbusServiceMessageSensorSetFlashProtectionAnswer answerFlashProtection = new MCModbusServiceMessageSensorSetFlashProtectionAnswer(m_ErrorCollector);

                        // The outcome only reaches the error collector: the update returns true
                        // whether or not flash protection was set, and statuses other than 0 and 1
                        // are not logged.
                        if(this.ProcessTransparentDiagnosisMessage(setFlashProtection, answerFlashProtection, true) == false)
                        {
                            this.m_ErrorCollector.AddWarning( "Flash Protection not executed");
                        }
                        else
                        {
                            if( answerFlashProtection.FlashProtectionStatus == 0)
                            {
                                this.m_ErrorCollector.AddLog( "Flash Protection activated");
                            }
                            else if( answerFlashProtection.FlashProtectionStatus == 1)
                            {
                                this.m_ErrorCollector.AddLog( "Device already locked");
                            }
                        }
                        return true;
                    }
                }

                // Integer percentage of Data packed so far; for example, 300 of 1000 bytes gives
                // 30. The event fires only when this number changes.
                int actualPercent = actualSize * 100 / fullSize;

                if(actualPercent != oldPercent)
                {
                    if(UploadProgress != null)
                    {
                        UploadProgress(actualPercent);
                    }
                    oldPercent = actualPercent;
                }

                // Example: after block 63 the next number is 64 & 0x3F, which is 0.
                sequenceID++;
                sequenceID = sequenceID & 0x3F;
            }

            // Reached when every byte was sent but no block was answered with the finish flag.
            SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
            
            this.m_ErrorCollector.AddWarning(new ECTextEntry("Received no fininsh flag from realtime software at end of data"));
            MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_SOFTWAREDOWNLOAD) + identString, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
            return false;
        }

        /// <summary>
        /// Sends the operation-mode command to the central unit three times in a row and returns
        /// only the result of the last call; earlier failures do not stop the loop, and the initial
        /// true is always overwritten.
        /// </summary>
        private bool SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode OperationMode)
        {
            MCModbusServiceMessageMeterSetOperationMode setOperationMode = new MCModbusServiceMessageMeterSetOperationMode(this.m_ErrorCollector);
            setOperationMode.OperationMode = OperationMode;
            MCModbusServiceMessageMeterAnswerOperationMode answerOperationMode = new MCModbusServiceMessageMeterAnswerOperationMode(this.m_ErrorCollector);

            bool executeCommand = true;

            for (int retryCounter = 3; retryCounter != 0; retryCounter--)
            {
                executeCommand = this.m_SensorInterface.CallSensor(setOperationMode, answerOperationMode, 5000, 5000);
            }

            return executeCommand;
        }

        /// <summary>
        /// Verbindet zum Sensorloader
        /// Wenn sich der Sensor im Applikationsmodus befindet, wird der in den Loadermodus gewechselt.
        /// </summary>
        /// <param name="VersionString">Version</param>
        /// <returns>erfolgreich?</returns>
        private bool ConnectToSensorLoader(SSTConfigurationSensor ConfigurationSensor, out string VersionString)
        {
            // The connect result is not checked; a failed link shows up below as a failed version
            // request.
            ConnectToSensor();
            
            MCModbusServiceMessageSensorGetSoftwareVersion getSoftwareVersion = new MCModbusServiceMessageSensorGetSoftwareVersion(this.m_ErrorCollector);
            getSoftwareVersion.SensorID = ConfigurationSensor.SensorID;
            MCModbusServiceMessageSensorAnswerSoftwareVersion answerSoftwareVersion = new MCModbusServiceMessageSensorAnswerSoftwareVersion(this.m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getSoftwareVersion, answerSoftwareVersion, 5000, 5000))
            {
                // If the sensor answers from its application, it is told to switch to the loader,
                // and the method waits three seconds but still returns false with an empty
                // version. The caller must call again to see the loader.
                if(answerSoftwareVersion.ApplicationType != MCModbusServiceMessage.T_ApplicationType.Loader)
                {
                    MCModbusServiceMessageSensorSwitchApplicationType switchApplicationType = new MCModbusServiceMessageSensorSwitchApplicationType(this.m_ErrorCollector);
                    switchApplicationType.SensorID = ConfigurationSensor.SensorID;
                    if(!this.m_SensorInterface.CallSensor(switchApplicationType, null, 5000, 5000))
                    {
                        VersionString = "";
                        return false;
                    }

                    // Der Sensor braucht halt etwas zum starten
                    System.Threading.Thread.Sleep(3000);

                    VersionString = "";
                    return false;
                }

                VersionString = answerSoftwareVersion.GetVersion();
                return true;
            }

            VersionString = "";
            return false;
        }

        /// <summary>
        /// Sendet die Daten der .dat datei zum CU board
        /// </summary>
        /// <param name="Data">Datenarray</param>
        /// <param name="SwitchBase">Lädt natürlich auch die CU software, muss aber zurückgestzt werden</param>
        /// <param name="SilentMode">Stille Fehlermeldungen</param>
        /// <param name="DataSize">Komponentengröße</param>
        /// <returns>Erfolgreich</returns>
        public bool UploadData(byte[] Data,
                               bool   SwitchBase,
                               bool   SilentMode = false,
                               int    DataSize = 7)
        {
            // Daten blockweise senden
            int actualSize = 0;
            // Streams Data to the central unit in numbered blocks, with the same sequence, retry
            // and status rules as the sensor upload above; DataSize is handed to the block
            // message's constructor. SwitchBase decides whether the central unit is put back into
            // measuring mode on failure and at the end. SilentMode suppresses the dialogs but not
            // the warnings.
            int fullSize = Data.Length;
            uint sequenceID = 0;

            MCModbusServiceMessageMeterSetUploadData encSetUploadData = new MCModbusServiceMessageMeterSetUploadData(m_ErrorCollector, DataSize);
            MCModbusServiceMessageMeterAnswerUploadData encAnswerUploadData = new MCModbusServiceMessageMeterAnswerUploadData(m_ErrorCollector);

            int oldPercent = 0;

            while(actualSize < fullSize)
            {
                actualSize = encSetUploadData.SetCodeData(Data, actualSize);
                encSetUploadData.SequenceID = sequenceID;

                int retries = 3;
                bool messageSuccess = false;
                uint statusFlag = 0;

                while(retries > 0 && !messageSuccess)
                {
                    if(this.m_SensorInterface.CallSensor(encSetUploadData, encAnswerUploadData, 5000, 5000))
                    {
                        statusFlag = (encAnswerUploadData.SequenceID & 0xc0) >> 6;
                        if(statusFlag == 0x02)
                        {
                            if((encAnswerUploadData.SequenceID & 0x3f) == sequenceID)
                            {
                                this.m_ErrorCollector.AddWarning(new ECTextEntry("Received retry request for sequece id: " + (encAnswerUploadData.SequenceID & 0x3f)));
                                retries--;

                                continue;
                            }

                            this.m_ErrorCollector.AddWarning(new ECTextEntry("Received wrong sequence ID (" + (encAnswerUploadData.SequenceID & 0x3f) + " instead of " + sequenceID + ")"));

                            int diff = (((int)encAnswerUploadData.SequenceID) & 0x3f) - (int)sequenceID;

                            if(diff > 32)
                            {
                                diff -= 64;
                                this.m_ErrorCollector.AddWarning(new ECTextEntry("C1"));
                            }
                            else if(diff < -32)
                            {
                                diff += 64;
                                this.m_ErrorCollector.AddWarning(new ECTextEntry("C2"));
                            }
                            if(diff > 0)
                            {
                                messageSuccess = true;
                                statusFlag = 0;
                                continue;
                            }

                            // A sequence at or behind the one sent uses up one of the retries.
                            retries--;
                            continue;
                        }

                        messageSuccess = true;
                        break;
                    }

                    this.m_SensorInterface.Disconnect();
                    this.m_SensorInterface.Connect();

                    this.m_ErrorCollector.AddWarning(new ECTextEntry("Received no answer to command"));
                    retries--;
                }

                // Three unsuccessful tries for one block end the upload with false, after the
                // optional switch back to measuring mode.
                if(!messageSuccess)
                {
                    if(SwitchBase)
                    {
                        SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                    }

                    this.m_ErrorCollector.AddWarning(new ECTextEntry("Error during data upload"));
                    if(!SilentMode)
                    {
                        MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_SOFTWAREDOWNLOAD) + IDSTring, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                    }

                    return false;
                }

                switch((int)statusFlag)
                {
                    case 1:
                        {
                            if(SwitchBase)
                            {
                                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                            }

                            this.m_ErrorCollector.AddWarning(new ECTextEntry("Received error flag from realtime software during download"));
                            if(!SilentMode)
                            {
                                MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_SOFTWAREDOWNLOAD) + IDSTring, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                            }

                            return false;
                        }
                    case 2:
                        {
                            if(SwitchBase)
                            {
                                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                            }

                            this.m_ErrorCollector.AddWarning(new ECTextEntry("Received error flag from realtime software during download"));
                            if(!SilentMode)
                            {
                                MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_SOFTWAREDOWNLOAD) + IDSTring, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                            }

                            return false;
                        }
                    case 3:
                        {
                            if(oldPercent < 100)
                            {
                                if(UploadProgress != null)
                                {
                                    UploadProgress(100);
                                }
                            }

                            // After the finish flag, the interface is disconnected, which also
                            // stops the loader polling thread. The method then waits three seconds
                            // before the optional switch back to measuring mode.
                            DisconnectFromSensor();
                            Thread.Sleep(3000);

                            if(SwitchBase)
                            {
                                SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);
                            }

                            return true;
                        }
                }

                int actualPercent = actualSize * 100 / fullSize;

                if(actualPercent != oldPercent)
                {
                    if(UploadProgress != null)
                    {
                        UploadProgress(actualPercent);
                    }
                    oldPercent = actualPercent;
                }

                sequenceID++;
                sequenceID = sequenceID & 0x3F;
            }

            // Leaving the loop means every byte was sent without a finish flag. No dialog is shown
            // here; the caller reports it.
            return false;
        }

        /// <summary>
        /// Lädt, der .dat datei entsprechend auf das Zielboard in die CU
        /// </summary>
        /// <param name="BoardType">Viele file boardtype</param>
        /// <param name="CheckSum">Checksum in datei</param>
        /// <param name="SoftwareKey">SoftwareKey in datei</param>
        /// <param name="VersionElements">Versionsstring als array von uints</param>
        /// <param name="Startaddress">CU startadresse des codes</param>
        /// <param name="Endaddress">CU endadresse des codes</param>
        /// <param name="Data">Array mit Daten </param>
        /// <returns>Erfolgreich</returns>
        public bool LoadNewSoftware(int BoardType,
                                    uint CheckSum,
                                    uint SoftwareKey,
                                    uint[] VersionElements,
                                    uint Startaddress,
                                    uint Endaddress,
                                    byte[] Data)
        {
            // Updates the central unit itself: connect, reach its loader, check board type and
            // firmware version, ask the user, reach the loader again, send checksum and key, start
            // the upload with the code's start and end addresses, then hand the data to
            // UploadData. Several refusal paths send a switch-application-type message to leave
            // the loader before returning false.
            const int MAXTRIES = 5;

            if(!ConnectToSensor())
            {
                ShowConnectionError();
                return false;
            }


            //********** connect to loader
            string oldversion = "";
            int RetryCounter = MAXTRIES;
            bool LoaderOK = false;

            // ConnectToLoader returns false right after switching a running application to the
            // loader, disconnecting and waiting three seconds, so a unit that starts in its
            // application needs a second round. Up to five rounds are made.
            while(RetryCounter > 0)
            {
                RetryCounter--;
                LoaderOK = ConnectToLoader(out oldversion);

                if(LoaderOK)
                {
                    RetryCounter = 0;
                }
            }

            if(!LoaderOK)
            {
                MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_LOADER_ACCESS) + IDSTring, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                return false;
            }

            //********** Checks boardtype
            MCModbusServiceMessageMeterGetBoardInfo getBoardInfo = new MCModbusServiceMessageMeterGetBoardInfo(this.m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerBoardInfo encBoardType = new MCModbusServiceMessageMeterAnswerBoardInfo(this.m_ErrorCollector);

            if(!this.m_SensorInterface.CallSensor(getBoardInfo, encBoardType, 5000, 5000))
            {
                ShowConnectionError();
                return false;
            }

            // A board type mismatch is logged with both values and shown to the user before the
            // unit is asked to leave its loader.
            if(encBoardType.BoardType != BoardType)
            {
                this.m_ErrorCollector.AddWarning("Board type in file (" + BoardType + ") is different to board type (" + encBoardType.BoardType + ")");
                MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.WRONGBOARDTYPE) + IDSTring, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));

                MCModbusServiceMessageMeterSwitchApplicationType switchApplicationType = new MCModbusServiceMessageMeterSwitchApplicationType(this.m_ErrorCollector);
                this.m_SensorInterface.CallSensor(switchApplicationType, null, 5000,5000);

                return false;
            }

            //********** Checks versions
            MCModbusServiceMessageMeterGetFirmwareVersion getFirmwareVersion = new MCModbusServiceMessageMeterGetFirmwareVersion(this.m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerFirmwareVersion encgetFirmwareVersion = new MCModbusServiceMessageMeterAnswerFirmwareVersion(this.m_ErrorCollector);

            if(!this.m_SensorInterface.CallSensor(getFirmwareVersion, encgetFirmwareVersion, 5000, 5000))
            {
                ShowConnectionError();
                return false;
            }

            // Same parsing as in the sensor update: leading letters of each dot-separated part are
            // removed, and only a major version below 2 is refused.
            string[] elements = encgetFirmwareVersion.GetVersion().Split('.');
            if(VersionElements.Length != 3)
            {
                this.m_ErrorCollector.AddWarning(new ECTextEntry("Version attribute has wrong format (" + encgetFirmwareVersion.GetVersion() + ")"));
                return false;
            }

            uint[] firmwareVersion = new uint[3];
            for(int i = 0; i < 3; i++)
            {
                firmwareVersion[i] = System.Convert.ToUInt32(Regex.Replace(elements[i], "^[a-zA-Z]*", ""));
            }

            if(firmwareVersion[0] < 2)
            {
                MCModbusServiceMessageMeterSwitchApplicationType switchApplicationType = new MCModbusServiceMessageMeterSwitchApplicationType(this.m_ErrorCollector);
                this.m_SensorInterface.CallSensor(switchApplicationType, null, 5000, 5000);

                this.m_ErrorCollector.AddWarning("Firmware is outdated (" + encgetFirmwareVersion.GetVersion() + ").");

                MessageBox.Show(SSTUserTextManager.UserText.GetFormatedText((SSTUserTextManager.ID.ERROR_OLDFIRMWAREVERSION), IDSTring, null, null, null), SSTUserTextManager.UserText.GetText(GlobalTextID.Error));

                return false;
            }

            string newversion = MCModbusServiceMessage.CreateVersionString(VersionElements[0], VersionElements[1], VersionElements[2]);

            DialogResult result = MessageBox.Show(string.Format("{0}: {1}{2}{3}: {4}{2}{5}", BCUserTextManager.UserTextManager.GetText(SSTUserTextManager.ID.CURRENTVERSION), oldversion, Environment.NewLine, BCUserTextManager.UserTextManager.GetText(SSTUserTextManager.ID.NEWVERSION), newversion, BCUserTextManager.UserTextManager.GetText(SSTUserTextManager.ID.REPLACE)),
                                                  SSTUserTextManager.UserText.GetText(GlobalTextID.Error),
                                                  MessageBoxButtons.YesNo);

            // Any answer other than Yes asks the unit to leave its loader and ends the update.
            if(result != DialogResult.Yes)
            {
                MCModbusServiceMessageMeterSwitchApplicationType switchApplicationType = new MCModbusServiceMessageMeterSwitchApplicationType(this.m_ErrorCollector);
                this.m_SensorInterface.CallSensor(switchApplicationType, null, 5000, 5000);

                return false;
            }

            //********** reconnect to loader

            RetryCounter = MAXTRIES;
            // The loader connection is made again, with the same five rounds, before checksum and
            // key are sent; this second read overwrites oldversion.
            LoaderOK = false;

            while(RetryCounter > 0)
            {
                RetryCounter--;
                LoaderOK = ConnectToLoader(out oldversion);

                if(LoaderOK)
                {
                    RetryCounter = 0;
                }
            }

            if(!LoaderOK)
            {
                MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_LOADER_ACCESS) + IDSTring, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                return false;
            }

            //********** send checksum
            MCModbusServiceMessageMeterIsSoftwareValid isSoftwareValid = new MCModbusServiceMessageMeterIsSoftwareValid(MCModbusServiceMessageMeterLoader.T_ValidationType.CheckSum, (int)CheckSum, this.m_ErrorCollector);
            // As in the sensor update, only whether an answer to the checksum and key requests
            // arrives is checked, not its content.
            MCModbusServiceMessageMeterSoftwareValid softwareValid = new MCModbusServiceMessageMeterSoftwareValid(this.m_ErrorCollector);

            if(!this.m_SensorInterface.CallSensor(isSoftwareValid, softwareValid, 5000, 5000))
            {
                ShowConnectionError();
                MCModbusServiceMessageMeterSwitchApplicationType switchApplicationType = new MCModbusServiceMessageMeterSwitchApplicationType(this.m_ErrorCollector);
                this.m_SensorInterface.CallSensor(switchApplicationType, null, 5000, 5000);
                return false;
            }

            //********** send key
            isSoftwareValid = new MCModbusServiceMessageMeterIsSoftwareValid(MCModbusServiceMessageMeterLoader.T_ValidationType.SoftwareKey, (int)SoftwareKey, this.m_ErrorCollector);
            softwareValid = new MCModbusServiceMessageMeterSoftwareValid(this.m_ErrorCollector);

            if(!this.m_SensorInterface.CallSensor(isSoftwareValid, softwareValid, 5000, 5000))
            {
                ShowConnectionError();
                MCModbusServiceMessageMeterSwitchApplicationType switchApplicationType = new MCModbusServiceMessageMeterSwitchApplicationType(this.m_ErrorCollector);
                this.m_SensorInterface.CallSensor(switchApplicationType, null, 5000, 5000);

                return false;
            }

            //********** start data upload
            MCModbusServiceMessageMeterStartSoftwareUpload startSoftwareUpload = new MCModbusServiceMessageMeterStartSoftwareUpload(m_ErrorCollector);
            // The code's start and end addresses travel with the start request.
            startSoftwareUpload.Startaddress = Startaddress;
            startSoftwareUpload.Endaddress = Endaddress;
            MCModbusServiceMessageMeterAnswerSoftwareUpload encStartSoftwareUpload = new MCModbusServiceMessageMeterAnswerSoftwareUpload(m_ErrorCollector);


            if(!this.m_SensorInterface.CallSensor(startSoftwareUpload, encStartSoftwareUpload, 5000, 5000))
            {
                ShowConnectionError();
                return false;
            }

            if(encStartSoftwareUpload.Status == 1)
            {
                this.m_ErrorCollector.AddWarning(new ECTextEntry("Received error flag from realtime software when starting download"));
                MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_SOFTWAREDOWNLOAD) + IDSTring, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                return false;
            }

            if(encStartSoftwareUpload.Status == 2)
            {
                MCModbusServiceMessageMeterSwitchApplicationType switchApplicationType = new MCModbusServiceMessageMeterSwitchApplicationType(this.m_ErrorCollector);
                this.m_SensorInterface.CallSensor(switchApplicationType, null, 5000, 5000);


                this.m_ErrorCollector.AddWarning(new ECTextEntry("Software is not valid for this device."));
                MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_SOFTWARE_INVALID) + IDSTring, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
                return false;
            }

            //********** fungiert als startsignal

            int DataSize = 0;

            // DataSize handed to UploadData is 150 on a Modbus link and 250 on TCP; any other
            // connection kind leaves it 0.
            switch(m_SystemConfiguration.SensorConnection)
            {
                case T_SensorConnection.Modbus:
                    DataSize = 150;
                    break;
                case T_SensorConnection.TCP:
                    DataSize = 250;
                    break;
            }
            // SwitchBase true makes UploadData return the unit to measuring mode at the end and on
            // its failures. SilentMode false lets it show its own dialogs.
            if (UploadData(Data, 
                           true, 
                           false, 
                           DataSize))
            {
                return true;
            }

            // Reached whenever UploadData returns false, including the cases where it has already
            // shown its own dialog.
            SwitchToOperationMode(MCModbusServiceMessageMeterLoader.T_OperationMode.OperationModeMeasuring);

            this.m_ErrorCollector.AddWarning(new ECTextEntry("Received no fininsh flag from realtime software at end of data"));
            MessageBox.Show(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.ERROR_SENSOR_SOFTWAREDOWNLOAD) + IDSTring, SSTUserTextManager.UserText.GetText(GlobalTextID.Error));
            return false;
        }

        /// <summary>
        /// Verbindet zum Loader
        /// Wenn sich die CU im Applikationsmodus befindet, wird der in den Loadermodus gewechselt.
        /// </summary>
        /// <param name="VersionString">Version</param>
        /// <returns>erfolgreich?</returns>
        private bool ConnectToLoader(out string VersionString)
        {
            // Asks the central unit for its software version; a loader answer returns its version
            // string and true. A running application is told to switch to the loader, the link is
            // closed (which also ends loader polling), and the method waits three seconds and
            // returns false. The next call then reconnects and finds the loader. The
            // ConnectToSensor result is not checked; a dead link shows up as the failed version
            // request.
            ConnectToSensor();
            MCModbusServiceMessageMeterGetSoftwareVersion getSoftwareVersion = new MCModbusServiceMessageMeterGetSoftwareVersion(this.m_ErrorCollector);
            MCModbusServiceMessageMeterAnswerSoftwareVersion answerSoftwareVersion = new MCModbusServiceMessageMeterAnswerSoftwareVersion(this.m_ErrorCollector);

            if(m_SensorInterface.CallSensor(getSoftwareVersion, answerSoftwareVersion, 5000, 5000))
            {
                if(answerSoftwareVersion.ApplicationType != MCModbusServiceMessage.T_ApplicationType.Loader)
                {
                    MCModbusServiceMessageMeterSwitchApplicationType switchApplicationType = new MCModbusServiceMessageMeterSwitchApplicationType(this.m_ErrorCollector);
                    if(!this.m_SensorInterface.CallSensor(switchApplicationType, null, 5000, 5000))
                    {
                        VersionString = "";
                        return false;
                    }
                    DisconnectFromSensor();

                    // Der Sensor braucht halt etwas zum starten
                    System.Threading.Thread.Sleep(3000);

                    VersionString = "";
                    return false;
                }

                VersionString = answerSoftwareVersion.GetVersion();
                return true;
            }

            VersionString = "";
            return false;
        }
    }
}
