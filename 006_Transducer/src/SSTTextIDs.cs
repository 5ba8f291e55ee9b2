/*
 * Gives readable names to members of SSTUserTextManager.ID in three tables: two static classes of
 * int constants and the enum TID, each value cast from the ID it names. No table stores any text;
 * a name only carries the number of an ID. The tables overlap, so one ID can be reached under
 * several names, such as TCP_ADDRESS as TextID.IPAdress and as TextIDs.IPAddress. Changing an ID
 * member's number moves all of its names with it.
 */
namespace Transducer
{
    /// <summary>
    /// Names of SSTUserTextManager.ID texts as the command panel and the sensor tiles use them.
    /// </summary>
    public static class TextID
    {
        /// <summary>
        /// Each constant is the number of the ID member it is cast from; being const, it may stand
        /// where C# asks for a constant value, such as a case label or an attribute argument.
        /// </summary>
        public const int UserTextLanguage = (int)SSTUserTextManager.ID.LANGUAGE;
        public const int ConnectionType = (int)SSTUserTextManager.ID.SENSOR_CONNECTION;
        public const int ModbusID = (int)SSTUserTextManager.ID.MODBUSID;
        /// <summary>
        /// Same number as TextIDs.IPAddress; both name TCP_ADDRESS.
        /// </summary>
        public const int IPAdress = (int)SSTUserTextManager.ID.TCP_ADDRESS;
        public const int ST_CONFIG = (int)SSTUserTextManager.ID.ST_CONFIG;
        public const int CONNECT = (int)SSTUserTextManager.ID.CONNECT;
        public const int Disconnect = (int)SSTUserTextManager.ID.DISCONNECT;
        /// <summary>
        /// A name here need not match its ID: AutomaticScan gives AUTOMATICREFRESH, Refresh gives
        /// REFRESH_LIST, and the next two name RESTARTIDENTIFICATION and BASECONFIGURATION.
        /// </summary>
        public const int AutomaticScan = (int)SSTUserTextManager.ID.AUTOMATICREFRESH;
        public const int Refresh = (int)SSTUserTextManager.ID.REFRESH_LIST;
        public const int ResetScanConfigurationTitle = (int)SSTUserTextManager.ID.RESTARTIDENTIFICATION;
        public const int CentralUnitConfig = (int)SSTUserTextManager.ID.BASECONFIGURATION;
        public const int UPDATE = (int)SSTUserTextManager.ID.UPDATE;
        public const int FIND_BASE_UNITS = (int)SSTUserTextManager.ID.FIND_BASE_UNITS;
        public const int IPSensor_3 = (int)SSTUserTextManager.ID.IPSENSOR_3;
        public const int IPSensor_12 = (int)SSTUserTextManager.ID.IPSENSOR_12;
        /// <summary>
        /// These four phase texts are the same IDs as TID.Phase_Undefined through TID.Phase_L3.
        /// </summary>
        public const int Undefined = (int)SSTUserTextManager.ID.VOLTAGE_PHASE_UNDEFINED;
        public const int L1 = (int)SSTUserTextManager.ID.VOLTAGE_PHASE_L1;
        public const int L2 = (int)SSTUserTextManager.ID.VOLTAGE_PHASE_L2;
        public const int L3 = (int)SSTUserTextManager.ID.VOLTAGE_PHASE_L3;
    }

    /// <summary>
    /// Names of SSTUserTextManager.ID texts as the central unit dialog uses them.
    /// </summary>
    public static class TextIDs
    {
        /// <summary>
        /// Same number as TextID.ModbusID; each of the two classes may name the same text.
        /// </summary>
        public const int ModbusID = (int)SSTUserTextManager.ID.MODBUSID;
        public const int SSTResetCentralUnitDoubleClick = (int)SSTUserTextManager.ID.RESETCENTRALUNIT;
        public const int IPAddress = (int)SSTUserTextManager.ID.TCP_ADDRESS;
        public const int Read = (int)SSTUserTextManager.ID.READ;
        public const int Write = (int)SSTUserTextManager.ID.WRITE;
        public const int SubnetMask = (int)SSTUserTextManager.ID.SUBNETMASK;
        /// <summary>
        /// DefaultGateway names GATEWAY, and SSTDateCode further down names PRODUCTIONDATE.
        /// </summary>
        public const int DefaultGateway = (int)SSTUserTextManager.ID.GATEWAY;
        public const int SerialResponseDelay = (int)SSTUserTextManager.ID.SERIAL_RESPONSE_DELAY;
        public const int MACAddress = (int)SSTUserTextManager.ID.MAC_ADDRESS;
        public const int NTPServerFunction = (int)SSTUserTextManager.ID.NTP_SERVER_FUNCTION;
        public const int NTPServer1IPAddress = (int)SSTUserTextManager.ID.NTP_SERVER_1;
        public const int NTPServer2IPAddress = (int)SSTUserTextManager.ID.NTP_SERVER_2;
        /// <summary>
        /// The three serial settings share their IDs with TID.ServiceTool_Config_Baud,
        /// ServiceTool_Config_Parity and ServiceTool_Config_Stopbits.
        /// </summary>
        public const int SerialBaudrate = (int)SSTUserTextManager.ID.SERIAL_BAUD;
        public const int SerialParity = (int)SSTUserTextManager.ID.SERIAL_PARITY;
        public const int SerialStopbits = (int)SSTUserTextManager.ID.SERIAL_STOPBITS;
        public const int SSTArticleNumber = (int)SSTUserTextManager.ID.ARTICLENUMBER;
        public const int SSTFirmwareVersion = (int)SSTUserTextManager.ID.FIRMWAREVERSION;
        public const int SSTSoftwareVersion = (int)SSTUserTextManager.ID.SOFTWAREVERSION;
        public const int SSTConfigurationVersion = (int)SSTUserTextManager.ID.CONFIGURATIONVERSION;
        public const int SSTBoardType = (int)SSTUserTextManager.ID.BOARDTYPE;
        public const int SSTBoardVersion = (int)SSTUserTextManager.ID.BOARDVERSION;
        public const int OperationMode = (int)SSTUserTextManager.ID.OPERATIONMODE;
        public const int SSTSerialNumber = (int)SSTUserTextManager.ID.SERIALNUMBER;
        public const int SSTDateCode = (int)SSTUserTextManager.ID.PRODUCTIONDATE;
        /// <summary>
        /// The baud rate texts use the same IDs as the TID.ServiceTool_Baudrate_ members, so either
        /// table leads to the same text for, say, 19200 baud.
        /// </summary>
        public const int Baudrate_Undefined = (int)SSTUserTextManager.ID.BAUDRATE_UNDEFINED;
        public const int Baudrate_115200 = (int)SSTUserTextManager.ID.BAUDRATE_115K;
        public const int Baudrate_57600 = (int)SSTUserTextManager.ID.BAUDRATE_57K;
        public const int Baudrate_38400 = (int)SSTUserTextManager.ID.BAUDRATE_38K;
        public const int Baudrate_19200 = (int)SSTUserTextManager.ID.BAUDRATE_19K;
        public const int Baudrate_9600 = (int)SSTUserTextManager.ID.BAUDRATE_9K;
        public const int Parity_Undefined = (int)SSTUserTextManager.ID.PARITY_UNDEFINED;
        public const int Parity_none = (int)SSTUserTextManager.ID.PARITY_NONE;
        public const int Parity_odd = (int)SSTUserTextManager.ID.PARITY_ODD;
        public const int Parity_even = (int)SSTUserTextManager.ID.PARITY_EVEN;
        /// <summary>
        /// Four stop-bit texts here, including STOPBITS_NONE; TID names only the other three.
        /// </summary>
        public const int Stopbits_Undefined = (int)SSTUserTextManager.ID.STOPBITS_UNDEFINED;
        public const int Stopbits_none = (int)SSTUserTextManager.ID.STOPBITS_NONE;
        public const int Stopbits_one = (int)SSTUserTextManager.ID.STOPBITS_ONE;
        public const int Stopbits_two = (int)SSTUserTextManager.ID.STOPBITS_TWO;
    }

    /// <summary>
    /// Names of SSTUserTextManager.ID texts as the configuration objects and the service tool
    /// dialog use them.
    /// </summary>
    public enum TID
    {
        /// <summary>
        /// Enum.GetValues lists TID members by their numbers, which follow the ID enum, not the
        /// order written here.
        /// </summary>
        DeviceType_Phase3 = (int)SSTUserTextManager.ID.PHASE_3,
        DeviceType_Phase1 = (int)SSTUserTextManager.ID.PHASE_1,
        Phase_Undefined = (int)SSTUserTextManager.ID.VOLTAGE_PHASE_UNDEFINED,
        Phase_L1 = (int)SSTUserTextManager.ID.VOLTAGE_PHASE_L1,
        Phase_L2 = (int)SSTUserTextManager.ID.VOLTAGE_PHASE_L2,
        Phase_L3 = (int)SSTUserTextManager.ID.VOLTAGE_PHASE_L3,
        /// <summary>
        /// Connection_Modbus and Connection_TCP name MODBUS_CONNECTION and TCP_CONNECTION.
        /// </summary>
        Connection_Modbus = (int)SSTUserTextManager.ID.MODBUS_CONNECTION,
        Connection_TCP = (int)SSTUserTextManager.ID.TCP_CONNECTION,
        ServiceTool_Baudrate_Undefined = (int)SSTUserTextManager.ID.BAUDRATE_UNDEFINED,
        ServiceTool_Baudrate_115200 = (int)SSTUserTextManager.ID.BAUDRATE_115K,
        ServiceTool_Baudrate_57600 = (int)SSTUserTextManager.ID.BAUDRATE_57K,
        ServiceTool_Baudrate_38400 = (int)SSTUserTextManager.ID.BAUDRATE_38K,
        ServiceTool_Baudrate_19200 = (int)SSTUserTextManager.ID.BAUDRATE_19K,
        ServiceTool_Baudrate_9600 = (int)SSTUserTextManager.ID.BAUDRATE_9K,
        ServiceTool_Parity_Undefined = (int)SSTUserTextManager.ID.PARITY_UNDEFINED,
        ServiceTool_Parity_None = (int)SSTUserTextManager.ID.PARITY_NONE,
        ServiceTool_Parity_Odd = (int)SSTUserTextManager.ID.PARITY_ODD,
        ServiceTool_Parity_Even = (int)SSTUserTextManager.ID.PARITY_EVEN,
        ServiceTool_Stopbits_Undefined = (int)SSTUserTextManager.ID.STOPBITS_UNDEFINED,
        ServiceTool_Stopbits_One = (int)SSTUserTextManager.ID.STOPBITS_ONE,
        ServiceTool_Stopbits_Two = (int)SSTUserTextManager.ID.STOPBITS_TWO,
        /// <summary>
        /// The settings of the serial or host connection; COMPORT and HOST_ADDRESS appear in no
        /// other table here.
        /// </summary>
        ServiceTool_Config_COM_Port = (int)SSTUserTextManager.ID.COMPORT,
        ServiceTool_Config_Baud = (int)SSTUserTextManager.ID.SERIAL_BAUD,
        ServiceTool_Config_Parity = (int)SSTUserTextManager.ID.SERIAL_PARITY,
        ServiceTool_Config_Stopbits = (int)SSTUserTextManager.ID.SERIAL_STOPBITS,
        ServiceTool_Config_Host = (int)SSTUserTextManager.ID.HOST_ADDRESS
    }
}
