/*
 * Supplies the application's user interface texts through one shared instance derived from
 * BCUserTextManager. The nested enum ID names each text the application asks for. Each member's
 * position is the integer handed to the base GetText, so GetText(ID) is a typed front end to the
 * base lookup by number. CommonID gives names to texts that several applications share, mapped
 * onto members of ID, and CommonTextID turns one of them into its number. Callers reach the
 * instance through UserText, because the constructor is private.
 */
using System;
using BasicControls;

namespace Transducer
{
    /// <summary>
    /// This is the application specific textmanager
    /// </summary>
    public class SSTUserTextManager : BCUserTextManager
    {
        /// <summary>
        /// Members have no explicit values, so C# numbers them from 0 in declaration order:
        /// SENSOR_POLARITY_CONFIGURATION is 0, READ is 49, WRITE is 50 and NOCONFIGREGISTERS is
        /// 232. The base lookup receives these numbers, so inserting or removing a member shifts
        /// every later number. Adding new members at the end leaves the existing numbers unchanged.
        /// </summary>
        public enum ID
        {
            SENSOR_POLARITY_CONFIGURATION,
            METERINGPOINT_CONFIGURATION,
            ASSIGNED,
            UNASSIGNED,
            /// <summary>
            /// Number 4. CommonID.SENSORID takes its value from this member.
            /// </summary>
            SENSORID,
            METERINGPOINT,
            DETECT,
            SERIALNUMBER,
            ARTICLENUMBER,
            SENSORCONFIGURATION,
            REGISTERCONFIGURATION,
            MEASURINGSYSTEM,
            CONNECT,
            DISCONNECT,
            MODBUSID,
            VOLTAGE_PHASE_UNDEFINED,
            VOLTAGE_PHASE_L1,
            VOLTAGE_PHASE_L2,
            VOLTAGE_PHASE_L3,
            LANGUAGE,
            MODBUS_CONNECTION,
            TCP_CONNECTION,
            SENSOR_CONNECTION,
            COMPORT,
            TCP_ADDRESS,
            SUBNETMASK,
            GATEWAY,
            NTP_SERVER_FUNCTION,
            NTP_SERVER_1,
            NTP_SERVER_2,
            SERIAL_RESPONSE_DELAY,
            SERIAL_BAUD,
            SERIAL_PARITY,
            SERIAL_STOPBITS,
            HOST_ADDRESS,
            ERROR_IP_CONFIG,
            ERROR_SENSOR_ACCESS,
            ERROR_SENSOR_LOADER_ACCESS,
            ERROR_SENSOR_SOFTWAREDOWNLOAD,
            ERROR_SENSOR_SOFTWARE_INVALID,
            DOWNLOADSUCCESSFULL,
            BASECONFIGURATION,
            UPDATE,
            ST_CONFIG,
            DIAGNOSIS,
            UPDATEFILE,
            ALLFILES,
            UPDATEFILEMISSING,
            UPDATEFILEFORMATERROR,
            /// <summary>
            /// Number 49. SSTDateCodeEditor casts it to Int32 when it sets its read button's
            /// caption by number.
            /// </summary>
            READ,
            WRITE,
            VOLTAGE,
            MAC_ADDRESS,
            GAIN1,
            GAIN2,
            OFFSET,
            POWERGAIN1,
            POWERGAIN2,
            PHASEANGLE1,
            PHASEANGLE2,
            PHASEANGLE3,
            PHASEANGLECURRENT1,
            PHASEANGLECURRENT2,
            PHASEANGLECURRENT3,
            VOLTAGEGAIN,
            VOLTAGEOFFSET,
            MEASUREMENTS,
            FREQUENCY,
            BLANK,
            CURRENT,
            ACTIVEPOWER,
            ACTIVEENERGY,
            APPARENTPOWER,
            IDLEPOWER,
            COSPHI,
            PRODUCTIONDATE,
            RESET,
            PLUGINNAME,
            MANUALFILEMISSING,
            VERSION,
            SOFTWAREVERSION,
            FIRMWAREVERSION,
            ERROR_OLDFIRMWAREVERSION,
            ERROR_OLDSOFTWAREVERSION,
            ERROR_OLDSOFTWAREVERSION_INTERVALLENGTH,
            MANUAL,
            CONFIGURATIONVERSION,
            BOARDTYPE,
            BOARDVERSION,
            HARDWAREPROVIDER,
            CURRENTVERSION,
            NEWVERSION,
            REPLACE,
            WRONGBOARDTYPE,
            FILENAME_MANUAL,
            OPERATIONMODE,
            RESETCENTRALUNIT,
            CALIBRATIONLIMIT,
            RESTARTIDENTIFICATION,
            AUTOMATICREFRESH,
            REFRESH_LIST,
            FLASHPROTECT,
            NEWFILE,
            LOADFFILE,
            SAVEFFILE,
            UPLOADCONFIGURATION,
            DOWNLOADCONFIGURATION,
            CHECKCONFIGURATION,
            WRITEEXPORTFILE,
            RESET_COUNTER,
            EXECUTE,
            WRITE_DATA,
            DELAY,
            START,
            STOP,
            EXCEL_ERROR,
            CONFIGURATIONREGISTER,
            CONFIGURATIONDEVICE,
            CONFIGURATIONSENSOR,
            CONFIGURATIONADDELEMENT,
            PHASE_3,
            PHASE_1,
            PHASE,
            IPSENSOR_3,
            IPSENSOR_12,
            MEAN_VALUE,
            MAX_VALUE,
            MIN_VALUE,
            SEC_VALUE,
            COUNTER_UP_DOWN,
            COUNTER_UP,
            COUNTER_DOWN,
            INTEGRATIONLENGTH,
            ONE_MINUTE,
            TWO_MINUTES,
            THREE_MINUTES,
            FOUR_MINUTES,
            FIVE_MINUTES,
            SIX_MINUTES,
            TEN_MINUTES,
            TWELVE_MINUTES,
            FIFTEEN_MINUTES,
            TWENTY_MINUTES,
            THIRTY_MINUTES,
            SIXTY_MINUTES,
            CONF_COLUMN_ADDRESS,
            CONF_COLUMN_DEVICE,
            CONF_COLUMN_QUANTITY,
            CONF_COLUMN_VALUE,
            CONF_COLUMN_COUNTER_TYPE,
            CONF_COLUMN_DIVIDER,
            CONF_COLUMN_UNIT,
            CONF_COLUMN_MEASUREMENT,
            CONF_COLUMN_ID,
            CONF_COLUMN_NAME,
            CONF_COLUMN_TYPE,
            CONF_COLUMN_SENSOR,
            CONF_COLUMN_METERINGPOINT,
            CONF_DOWNLOAD_SUCCESS,
            CONF_DOWNLOAD_ERROR,
            CONF_UPLOAD_SUCCESS,
            CONF_UPLOAD_ERROR,
            CONF_CONNECTION_ERROR,
            CONFIGURATIONFILE,
            CONFIG_ERROR_01,
            CONFIG_ERROR_02,
            CONFIG_ERROR_03,
            CONFIG_ERROR_04,
            CONFIG_ERROR_05,
            CONFIG_ERROR_06,
            CONFIG_ERROR_07,
            CONFIG_ERROR_08,
            CONFIG_ERROR_09,
            CONFIG_ERROR_10,
            CONFIG_ERROR_11,
            CONFIG_ERROR_12,
            CONFIG_ERROR_13,
            CONFIG_ERROR_14,
            CONFIG_ERROR_15,
            CONFIG_ERROR_16,
            CONFIG_ERROR_17,
            CONFIG_ERROR_18,
            CONFIG_ERROR_19,
            /// <summary>
            /// The export file type texts occupy numbers 183 to 187.
            /// </summary>
            CSV_GENERIC,
            CSV_GROOV,
            CSV_SAP,
            JSON_ECON,
            XML_SMARTCOLLECT,
            EXPORTFILETYPE,
            DATAFILE_CSV,
            DATAFILE_EXCEL,
            WRITEFILETYPE,
            WRITEFILETYPEHEADER,
            ALL_DEVICES,
            INTEGER,
            FLOAT,
            REGISTER_TYPE,
            /// <summary>
            /// The baud, parity and stop bits groups each start with an UNDEFINED entry followed by
            /// the choices. The baud group spans numbers 197 to 202.
            /// </summary>
            BAUDRATE_UNDEFINED,
            BAUDRATE_115K,
            BAUDRATE_57K,
            BAUDRATE_38K,
            BAUDRATE_19K,
            BAUDRATE_9K,
            PARITY_UNDEFINED,
            PARITY_NONE,
            PARITY_ODD,
            PARITY_EVEN,
            STOPBITS_UNDEFINED,
            STOPBITS_NONE,
            STOPBITS_ONE,
            STOPBITS_TWO,
            OPENFILE,
            FIND_BASE_UNITS,
            PRODUCTNAME,
            REFRESH,
            UPLOAD_STATUS,
            UPLOAD_STATUS_SUCCESS,
            UPLOAD_STATUS_SYNTAX_ERROR,
            UPLOAD_STATUS_PLAUSI_ERROR,
            UPLOAD_STATUS_ANSWER_ERROR,
            UPLOAD_STATUS_NOANSWER,
            UPLOAD_STATUS_UNCHANGED,
            CHECKCONFIGURATION_SUCCESS,
            REGISTERSETUP,
            CONFIGURATION,
            VARIANTS,
            REGISTERSETUP_FILEMISSING,
            REGISTERSETUP_ADDRESS_ERROR,
            OPTIONS,
            OPTIONS_CSV_DELIMITER,
            OPTIONS_CSV_DECIMALPOINT,
            /// <summary>
            /// Caption of the button that uploads the IP configuration to the found central units.
            /// </summary>
            LBL_UPLOADIPCONFIG_CAPTION,
            /// <summary>
            /// The register configuration holds no register to read.
            /// </summary>
            NOCONFIGREGISTERS
        }

        /// <summary>
        /// Texts that several applications share, under their ID in this application.
        /// </summary>
        public enum CommonID
        {
            /// <summary>
            /// Set from ID.SENSORID, so it holds 4 and follows ID.SENSORID if that member's number
            /// ever changes.
            /// </summary>
            SENSORID = ID.SENSORID
        }

        /// <summary>
        /// Returns the number of the shared text, which equals the number of the matching ID
        /// member. For example, CommonTextID(CommonID.SENSORID) gives 4. A value outside the enum
        /// is cast through unchanged.
        /// </summary>
        public static int CommonTextID(CommonID ID)
        {
            return (int)ID;
        }

        /// <summary>
        /// The usertext wrapper will be instantiated as singleton
        /// </summary>
        private static SSTUserTextManager s_UserText = new SSTUserTextManager();
        /// <summary>
        /// Returns the instance built when the static field is initialized. The private constructor
        /// keeps code outside this class from making more, so all callers share this one manager.
        /// </summary>
        public static SSTUserTextManager UserText
        {
            get
            {
                return SSTUserTextManager.s_UserText;
            }
        }
        /// <summary>
        /// Constructs a new usertext wrapper.
        /// </summary>
        private SSTUserTextManager()
        {
        }

        /// <summary>
        /// Casts the enum member to its number and passes it to the base lookup, so
        /// GetText(ID.READ) asks the base for text 49. Callers holding an Int32 use the base method
        /// directly.
        /// </summary>
        public String GetText(SSTUserTextManager.ID ID)
        {
            return base.GetText((Int32)ID);
        }
    }
}
