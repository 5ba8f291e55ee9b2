/*
 * Holds the user's preferences as a root node of the BD framework: connection settings for the
 * central unit (serial port, IP address, Modbus ID, connection type, service tool line settings,
 * host address), the CSV delimiter and decimal point, the folders for update, register
 * configuration and export files, the language, automatic refresh and the export file type. Each
 * private field carries a BDAttribute name and is exposed through a matching property. Several
 * getters replace an unset field with a default on first read and store it back, so reading a
 * property can change the object. InitXML has to register the type before preferences are read.
 */
using System;
using BasicData;
using BasicControls;
using System.Globalization;

namespace Transducer
{
    [BDObject("SSTPreferences", BDObjectType.Root)]
    internal class SSTPreferences : BDNode
    {
        /// <summary>
        /// Fields have no initializers, so a preference that is never set keeps the C# default:
        /// null for strings, 0 for integers, false for booleans and the zero value of the export
        /// file type enum. Some of the getters below turn these into defaults.
        /// </summary>
        [BDAttribute("COMPort")]
        private String m_COMPort;

        [BDAttribute("IPAddress")]
        private String m_IPAddress;

        [BDAttribute("ModbusID")]
        private Int32 m_ModbusID;

        [BDAttribute("ConnectionType")]
        private Int32 m_ConnectionType;

        [BDAttribute("ServiceToolBaud")]
        private Int32 m_ServiceToolBaudIndex;

        [BDAttribute("ServiceToolParity")]
        private Int32 m_ServiceToolParityIndex;

        [BDAttribute("ServiceToolStopbits")]
        private Int32 m_ServiceToolStopbitsIndex;

        /// <summary>
        /// The field and its attribute name are spelled HostAdress, while the public property is
        /// HostAddress.
        /// </summary>
        [BDAttribute("HostAdress")]
        private String m_HostAdress;

        [BDAttribute("Delimiter")]
        private String m_Delimiter;

        [BDAttribute("DecimalPoint")]
        private String m_DecimalPoint;

        [BDAttribute("FilePath_BaseUpdate")]
        private String m_FilePath_BaseUpdate;

        [BDAttribute("FilePath_SensorUpdate")]
        private String m_FilePath_SensorUpdate;

        [BDAttribute("FilePath_Registerconfiguration")]
        private String m_FilePath_Registerconfiguration;

        [BDAttribute("FilePath_GenericExport")]
        private String m_FilePath_GenericExport;

        [BDAttribute("FilePath_EconExport")]
        private String m_FilePath_EconExport;

        [BDAttribute("FilePath_GroovExport")]
        private String m_FilePath_GroovExport;

        [BDAttribute("FilePath_SmartCollectExport")]
        private String m_FilePath_SmartCollectExport;

        [BDAttribute("FilePath_SAPExport")]
        private String m_FilePath_SAPExport;

        [BDAttribute("Language")]
        private Int32 m_Language;

        [BDAttribute("AutomaticRefresh")]
        private Boolean m_AutomaticRefresh;

        /// <summary>
        /// The enum type is nested in SSTConfigurationPage, so this class depends on that page
        /// type.
        /// </summary>
        [BDAttribute("CSVType")]
        private SSTConfigurationPage.T_ExportFileType m_CSVType;

        /// <summary>
        /// Selected Serial Port to connect to central unit.
        /// </summary>
        public String COMPort
        {
            get
            {
                // Null and empty both count as unset. COM1 is written into the field, so every
                // later read returns COM1 even if nothing was ever assigned.
                if (m_COMPort == "" || m_COMPort == null)
                {
                    m_COMPort = "COM1";
                }
                return m_COMPort;
            }
            set
            {
                m_COMPort = value;
            }
        }

        public String IPAddress
        {
            get
            {
                return m_IPAddress;
            }
            set
            {
                m_IPAddress = value;
            }
        }

        public Int32 ModbusID
        {
            get
            {
                return m_ModbusID;
            }
            set
            {
                m_ModbusID = value;
            }
        }

        /// <summary>
        /// Selected connection type to connect to central unit.
        /// </summary>
        public Int32 ConnectionType
        {
            get
            {
                return m_ConnectionType;
            }
            set
            {
                m_ConnectionType = value;
            }
        }

        public Int32 ServiceToolBaudIndex
        {
            get
            {
                // Zero counts as unset and is replaced by 1 on the next read. After
                // ServiceToolBaudIndex = 0, the getter returns 1, so 0 can never be read back.
                if (m_ServiceToolBaudIndex == 0)
                {
                    m_ServiceToolBaudIndex = 1;
                }

                return m_ServiceToolBaudIndex;
            }

            set
            {
                m_ServiceToolBaudIndex = value;
            }
        }

        public Int32 ServiceToolParityIndex
        {
            get
            {
                // Follows the same rule as the baud index, but the default is 3: an unset or zero
                // parity index reads back as 3.
                if (m_ServiceToolParityIndex == 0)
                {
                    m_ServiceToolParityIndex = 3;
                }

                return m_ServiceToolParityIndex;
            }

            set
            {
                m_ServiceToolParityIndex = value;
            }
        }

        public Int32 ServiceToolStopbitsIndex
        {
            get
            {
                // An unset or zero stop bits index reads back as 1, as the baud index does.
                if (m_ServiceToolStopbitsIndex == 0)
                {
                    m_ServiceToolStopbitsIndex = 1;
                }

                return m_ServiceToolStopbitsIndex;
            }

            set
            {
                m_ServiceToolStopbitsIndex = value;
            }
        }

        public String HostAddress
        {
            get
            {
                return m_HostAdress;
            }
            set
            {
                m_HostAdress = value;
            }
        }

        /// <summary>
        /// Selected delimiter for export to csv files.
        /// </summary>
        public String Delimiter
        {
            get
            {
                // An empty delimiter falls back to the current culture's list separator at the
                // moment of the first read, for example "," under en-US or ";" under de-DE. The
                // value is then kept in the field, so a later culture change does not alter it.
                if (m_Delimiter == "" || m_Delimiter == null)
                {
                    m_Delimiter = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                }
                return m_Delimiter;
            }
            set
            {
                m_Delimiter = value;
            }
        }

        /// <summary>
        /// Selected decimal point for export to csv files.
        /// </summary>
        public String DecimalPoint
        {
            get
            {
                // Falls back to the current culture's decimal separator, "." under en-US or ","
                // under de-DE, and stores it as the delimiter does. For these two cultures the two
                // defaults differ from each other.
                if (m_DecimalPoint == "" || m_DecimalPoint == null)
                {
                    m_DecimalPoint = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                }
                return m_DecimalPoint;
            }
            set
            {
                m_DecimalPoint = value;
            }
        }

        /// <summary>
        /// Selected filepath for transducer base updates.
        /// </summary>
        public String FilePath_BaseUpdate
        {
            get
            {
                // This path has no default: the getter returns null until a path is set. The same
                // holds for every file path except the SmartCollect export path.
                return m_FilePath_BaseUpdate;
            }
            set
            {
                m_FilePath_BaseUpdate = value;
            }
        }

        /// <summary>
        /// Selected filepath for measurement sensor updates.
        /// </summary>
        public String FilePath_SensorUpdate
        {
            get
            {
                return m_FilePath_SensorUpdate;
            }
            set
            {
                m_FilePath_SensorUpdate = value;
            }
        }

        /// <summary>
        /// Selected filepath for downloading registerconfiguration.
        /// </summary>
        public String FilePath_Registerconfiguration
        {
            get
            {
                return m_FilePath_Registerconfiguration;
            }
            set
            {
                m_FilePath_Registerconfiguration = value;
            }
        }

        /// <summary>
        /// Selected filepath for exporting configuration.
        /// </summary>
        public String FilePath_GenericExport
        {
            get
            {
                return m_FilePath_GenericExport;
            }
            set
            {
                m_FilePath_GenericExport = value;
            }
        }

        /// <summary>
        /// Selected filepath for exporting configuration.
        /// </summary>
        public String FilePath_EconExport
        {
            get
            {
                return m_FilePath_EconExport;
            }
            set
            {
                m_FilePath_EconExport = value;
            }
        }

        /// <summary>
        /// Selected filepath for exporting configuration.
        /// </summary>
        public String FilePath_GroovExport
        {
            get
            {
                return m_FilePath_GroovExport;
            }
            set
            {
                m_FilePath_GroovExport = value;
            }
        }

        /// <summary>
        /// Selected filepath for exporting configuration.
        /// </summary>
        public String FilePath_SmartCollectExport
        {
            get
            {
                // This is the only file path with a default. Null or empty is replaced by a fixed
                // folder under C:\ProgramData, which is stored back in the field.
                if (m_FilePath_SmartCollectExport == "" || m_FilePath_SmartCollectExport == null)
                {
                    m_FilePath_SmartCollectExport = "C:\\ProgramData\\RennoMex AG\\SmartCollect\\Device Info Files\\en";
                }
                return m_FilePath_SmartCollectExport;
            }
            set
            {
                m_FilePath_SmartCollectExport = value;
            }
        }

        /// <summary>
        /// Selected filepath for exporting configuration.
        /// </summary>
        public String FilePath_SAPExport
        {
            get
            {
                return m_FilePath_SAPExport;
            }
            set
            {
                m_FilePath_SAPExport = value;
            }
        }

        public Int32 Language
        {
            get
            {
                // Plain stored number with no default, so an unset language reads as 0.
                return this.m_Language;
            }
            set
            {
                this.m_Language = value;
            }
        }

        public Boolean AutomaticRefresh
        {
            get
            {
                // An unset value reads as false.
                return this.m_AutomaticRefresh;
            }
            set
            {
                this.m_AutomaticRefresh = value;
            }
        }

        public SSTConfigurationPage.T_ExportFileType CSVType
        {
            get
            {
                // Returns the stored value unchanged; an unset preference is the enum's zero
                // value.
                return this.m_CSVType;
            }
            set
            {
                m_CSVType = value;
            }
        }

        /// <summary>
        /// This registers the type with the node manager, which has to happen before the
        /// preferences can be read from the XML file.
        /// </summary>
        public static void InitXML()
        {
            BDNodeManager.NodeManager.AddObjectType(typeof(SSTPreferences));
        }

	    /// <summary>
	    /// Used when the object is created without an XML manager.
	    /// </summary>
	    public SSTPreferences()
        {
        }

        /// <summary>
        /// Passes the XML manager to the BDNode base constructor.
        /// </summary>
        public SSTPreferences(BDXMLManager XMLManager)
            : base(XMLManager)
	    {
	    }
    }
}
