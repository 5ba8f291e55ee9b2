/*
 * Builds the Modbus service messages used to identify a sensor, to set its flash protection, to
 * load new software onto it and to reset it. Each concrete class's constructor tags it as a
 * request or a response by setting CommandID and SubCommandID. Three abstract bases expose typed
 * properties that read and write fixed byte offsets of the inherited m_MessageData buffer, either
 * by indexing it directly or through GetLittleEndienData and SetLittleEndienData. The buffer is
 * the only store. Several properties map to overlapping bytes, so a read returns whatever the last
 * write to those bytes left there. Upload code is copied into the buffer in 48-byte chunks by
 * SetCodeData, which returns the next source index to the caller's loop.
 */
using System;

using ErrorCollector;

namespace ModbusCommunication
{
    public abstract class MCModbusServiceMessageSensorIdentification : MCModbusServiceMessage
    {
        /// <summary>
        /// Byte offsets into m_MessageData, and many of them overlap. Offset 13 is the start of the
        /// serial number, the phase, the day and the software version. Offset 12 serves both the
        /// board type and the current count, and offset 10 serves both the board version and the
        /// hardware provider. Changing one constant moves every property that uses it.
        /// </summary>
        private const int MODBUS_SENSOR_SERIAL_NUMBER_INDEX = 13;
        private const int MODBUS_PHASE_NUMBER_INDEX = 13;
        private const int MODBUS_SENSOR_CURRENT_COUNT = 12;
        private const int MODBUS_SENSOR_ID = 17;
        private const int MODBUS_SENSOR_SENSOR_ID_INDEX = 17;
        private const int MODBUS_SENSOR_DATE_CODE_INDEX = 13;
        private const int MODBUS_CONFIG_VERSION_INDEX = 14;
        private const int MODBUS_APPLICATION_TYPE_INDEX = 15;
        private const int MODBUS_BOARD_TYPE_INDEX = 12;
        private const int MODBUS_BOARD_VERSION_INDEX = 10;
        private const int MODBUS_HARDWARE_PROVIDER_INDEX = 10;

        /// <summary>
        /// Indexes the buffer directly, with no helper. The (byte) cast keeps only the low 8 bits,
        /// so assigning 300 stores 44, and the getter always returns 0 to 255. NewSensorID reaches
        /// the same byte through the helper.
        /// </summary>
        public int SensorID
        {
            get
            {
                return m_MessageData[MODBUS_SENSOR_SENSOR_ID_INDEX];
            }
            set
            {
                m_MessageData[MODBUS_SENSOR_SENSOR_ID_INDEX] = (byte) value;
            }
        }


        /// <summary>
        /// A 4-byte field covering offsets 13 to 16. It shares those bytes with SensorVersion and
        /// covers Phase, the date bytes, ConfigVersion and ApplicationType, so setting it
        /// overwrites all of them.
        /// </summary>
        public int SerialNumber
        {
            get
            {
                return GetLittleEndienData(m_MessageData, MODBUS_SENSOR_SERIAL_NUMBER_INDEX, 4);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_SENSOR_SERIAL_NUMBER_INDEX, value, 4);
            }
        }


        /// <summary>
        /// A 2-byte field at offsets 14 and 15, which are also the month and year bytes of
        /// SensorDate and, for offset 15, ApplicationType.
        /// </summary>
        public int ConfigVersion
        {
            get
            {
                return GetLittleEndienData(m_MessageData, MODBUS_CONFIG_VERSION_INDEX, 2);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_CONFIG_VERSION_INDEX, value, 2);
            }
        }

        /// <summary>
        /// A 2-byte field at offsets 12 and 13. ConfigurationVersion maps to exactly the same
        /// bytes, and CurrentCount and Phase each overlap one of them.
        /// </summary>
        public int BoardType
        {
            get
            {
                return GetLittleEndienData(m_MessageData, MODBUS_BOARD_TYPE_INDEX, 2);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_BOARD_TYPE_INDEX, value, 2);
            }
        }

        /// <summary>
        /// A 2-byte field at offsets 10 and 11, the same bytes that HardwareProvider uses.
        /// </summary>
        public int BoardVersion
        {
            get
            {
                return GetLittleEndienData(m_MessageData, MODBUS_BOARD_VERSION_INDEX, 2);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_BOARD_VERSION_INDEX, value, 2);
            }
        }

        public int HardwareProvider
        {
            get
            {
                return GetLittleEndienData(m_MessageData, MODBUS_HARDWARE_PROVIDER_INDEX, 2);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_HARDWARE_PROVIDER_INDEX, value, 2);
            }
        }

        /// <summary>
        /// Uses the same offset, 17, as SensorID, but goes through the 1-byte helper instead of a
        /// direct byte cast.
        /// </summary>
        public int NewSensorID
        {
            get
            {
                return GetLittleEndienData(m_MessageData, MODBUS_SENSOR_ID, 1);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_SENSOR_ID, value, 1);
            }
        }

        /// <summary>
        /// A 1-byte field at offset 12, the low byte position shared with BoardType and
        /// ConfigurationVersion.
        /// </summary>
        public int CurrentCount
        {
            get
            {
                return GetLittleEndienData(m_MessageData, MODBUS_SENSOR_CURRENT_COUNT, 1);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_SENSOR_CURRENT_COUNT, value, 1);
            }
        }

        /// <summary>
        /// A 1-byte field at offset 13, shared with the date-code day and the first byte of
        /// SerialNumber.
        /// </summary>
        public int Phase
        {
            get
            {
                return GetLittleEndienData(m_MessageData, MODBUS_PHASE_NUMBER_INDEX, 1);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_PHASE_NUMBER_INDEX, value, 1);
            }
        }

        /// <summary>
        /// Returned as object so that null can signal a date that cannot be built. Day, month and
        /// two-digit year are stored in three consecutive single bytes.
        /// </summary>
        public object SensorDate
        {
            get
            {
                object r_SensorDate = null;

                // The month and year are read at offsets 14 and 15 via the config-version
                // constant, which makes them the same bytes as ConfigVersion. For example, day 25,
                // month 12 and year byte 23 give 2023-12-25.
                int r_Day = GetLittleEndienData(m_MessageData, MODBUS_SENSOR_DATE_CODE_INDEX, 1);
                int r_Month = GetLittleEndienData(m_MessageData, MODBUS_CONFIG_VERSION_INDEX, 1);
                // The stored year byte is always taken to be in the 2000s, so a written 1999 reads
                // back as 2099.
                int r_Year = GetLittleEndienData(m_MessageData, MODBUS_CONFIG_VERSION_INDEX + 1, 1) + 2000;

                try
                {
                    // The DateTime constructor throws for values such as day 0 or month 13, for
                    // example on an all-zero buffer. The empty catch turns that into a null result
                    // instead of an exception.
                    r_SensorDate = new DateTime(r_Year, r_Month, r_Day, 0, 0, 0, 0);
                }
                catch
                {
                }

                return r_SensorDate;
            }
            set
            {
                // Only a boxed DateTime is written. Null or any other type leaves the buffer
                // unchanged without an error.
                if (value != null && value.GetType() == typeof(DateTime))
                {
                    SetLittleEndienData(m_MessageData, MODBUS_SENSOR_DATE_CODE_INDEX, ((DateTime)value).Day, 1);
                    SetLittleEndienData(m_MessageData, MODBUS_CONFIG_VERSION_INDEX, ((DateTime)value).Month, 1);
                    // Only the last two digits of the year are stored, so 2023 becomes 23,
                    // matching the +2000 in the getter.
                    SetLittleEndienData(m_MessageData, MODBUS_CONFIG_VERSION_INDEX + 1, (((DateTime)value).Year % 100), 1);
                }
            }
        }

        /// <summary>
        /// Reads the same four bytes as SerialNumber. The cast between int and uint keeps the bit
        /// pattern in the default unchecked context, so a negative serial value shows as a large
        /// unsigned version.
        /// </summary>
        public uint SensorVersion
        {
            get
            {
                return (uint)GetLittleEndienData(m_MessageData, MODBUS_SENSOR_DATE_CODE_INDEX, 4);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_SENSOR_DATE_CODE_INDEX, (int)value, 4);
            }
        }


        /// <summary>
        /// Uses the board type offset, so ConfigurationVersion and BoardType are two names for the
        /// same two bytes. It does not use the offset of ConfigVersion.
        /// </summary>
        public int ConfigurationVersion
        {
            get
            {
                return GetLittleEndienData(m_MessageData, MODBUS_BOARD_TYPE_INDEX, 2);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_BOARD_TYPE_INDEX, value, 2);
            }
        }


        public MCModbusServiceMessage.T_ApplicationType ApplicationType
        {
            get
            {
                return (MCModbusServiceMessage.T_ApplicationType)GetLittleEndienData(m_MessageData, MODBUS_APPLICATION_TYPE_INDEX, 1);
            }
            set
            {
                // The enum value is masked to one byte before it is stored. The getter casts the
                // stored byte back without checking it, so any undefined byte comes back as an
                // unnamed enum value.
                SetLittleEndienData(m_MessageData, MODBUS_APPLICATION_TYPE_INDEX, (int)value & 0xFF, 1);
            }
        }


        public MCModbusServiceMessageSensorIdentification(IECCollector ErrorCollector) :
                base(ErrorCollector)
        {
        }
    }

    /// <summary>
    /// Request carrying a sensor ID. Like the other classes here, it adds no fields and only fixes
    /// the command pair in its constructor.
    /// </summary>
    public class MCModbusServiceMessageSensorSetID : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorSetID(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.SetSensorID;
        }
    }

    public class MCModbusServiceMessageSensorGetID : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorGetID(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.GetSensorID;
        }
    }

    /// <summary>
    /// Response to the sensor ID request. Its values are read through the inherited properties once
    /// the buffer has been filled.
    /// </summary>
    public class MCModbusServiceMessageSensorAnswerID : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorAnswerID(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.SensorID;
        }


    }

    public class MCModbusServiceMessageSensorSetSerialNumber : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorSetSerialNumber(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.SetSensorSerialNumber;
        }
    }

    public class MCModbusServiceMessageSensorGetDate : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorGetDate(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.GetDateCode;
        }
    }

    public class MCModbusServiceMessageSensorAnswerDate : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorAnswerDate(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.DateCode;
        }


    }

    public class MCModbusServiceMessageSensorGetArticle : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorGetArticle(IECCollector ErrorCollector) :
                    base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.GetSensorArticleNumber;
        }
    }

    public class MCModbusServiceMessageSensorAnswerArticle : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorAnswerArticle(IECCollector ErrorCollector) :
                    base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.SensorArticleNumber;
        }

        /// <summary>
        /// Delegates to the inherited GetArticle_ helper, which interprets the received buffer.
        /// </summary>
        public string GetArticle()
        {
            return GetArticle_();
        }
    }

    public class MCModbusServiceMessageSensorGetSoftwareVersion : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorGetSoftwareVersion(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.GetSoftwareVersion;
        }
    }

    public class MCModbusServiceMessageSensorAnswerSoftwareVersion : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorAnswerSoftwareVersion(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.SoftwareVersion;
        }

        /// <summary>
        /// Delegates to the inherited GetVersion_ helper. The firmware answer below uses the same
        /// helper.
        /// </summary>
        public string GetVersion()
        {
            return GetVersion_();
        }
    }

    public class MCModbusServiceMessageSensorGetFirmwareVersion : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorGetFirmwareVersion(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.GetSensorFirmwareVersion;
        }
    }

    public class MCModbusServiceMessageSensorAnswerFirmwareVersion : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorAnswerFirmwareVersion(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.SensorFirmwareVersionAnswer;
        }

        public string GetVersion()
        {
            return GetVersion_();
        }
    }

    public class MCModbusServiceMessageSensorGetConfigVersion : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorGetConfigVersion(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            // The config version, board type, board version and board info requests all use
            // GetSensorBoardInfo. Their answers all use SensorBoardInfo, so these classes cannot
            // be told apart by command pair.
            SubCommandID = T_ModbusSubCommandID.GetSensorBoardInfo;
        }

    }

    public class MCModbusServiceMessageSensorAnswerConfigVersion : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorAnswerConfigVersion(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.SensorBoardInfo;
        }
    }

    public class MCModbusServiceMessageSensorGetBoardType : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorGetBoardType(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.GetSensorBoardInfo;
        }
    }

    public class MCModbusServiceMessageSensorAnswerBoardType : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorAnswerBoardType(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.SensorBoardInfo;
        }
    }

    public class MCModbusServiceMessageSensorGetBoardVersion : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorGetBoardVersion(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.GetSensorBoardInfo;
        }
    }

    public class MCModbusServiceMessageSensorAnswerBoardVersion : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorAnswerBoardVersion(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.SensorBoardInfo;
        }
    }

    /// <summary>
    /// The only identification request that fills its payload in the constructor. It writes
    /// SensorID at offset 17, then two bytes at offset 12, then two bytes at offset 10.
    /// </summary>
    public class MCModbusServiceMessageSensorSetBoardInfo : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorSetBoardInfo(int SensorID, int ConfigurationVersion, int BoardType, int BoardVersion, IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.SetSensorBoardInfo;

            this.SensorID = SensorID;
            // ConfigurationVersion and BoardType map to the same bytes, so the BoardType
            // assignment on the next line decides what offsets 12 and 13 finally hold.
            this.ConfigurationVersion = ConfigurationVersion;
            this.BoardType = BoardType;
            this.BoardVersion = BoardVersion;
        }
    }

    public class MCModbusServiceMessageSensorGetBoardInfo : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorGetBoardInfo(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.GetSensorBoardInfo;
        }
    }

    public class MCModbusServiceMessageSensorAnswerBoardInfo : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorAnswerBoardInfo(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.SensorBoardInfo;
        }
    }

    public class MCModbusServiceMessageSensorGetHardwareProvider : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorGetHardwareProvider(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.GetSensorHardwareProvider;
        }
    }

    public class MCModbusServiceMessageSensorAnswerHardwareProvider : MCModbusServiceMessageSensorIdentification
    {
        public MCModbusServiceMessageSensorAnswerHardwareProvider(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.SensorHardwareProvider;
        }
    }


    /// <summary>
    /// Adds a sensor ID at offset 17 and a one-byte protection status at offset 10 to the base
    /// message.
    /// </summary>
    public abstract class MCModbusServiceMessageSensorFlashProtection : MCModbusServiceMessage
    {
        private const int MODBUS_SENSOR_ID = 17;
        private const int FLASH_PROTECTION_STATUS_OFFSET = 10;


        public int SensorID
        {
            get
            {
                return m_MessageData[MODBUS_SENSOR_ID];
            }
            set
            {
                m_MessageData[MODBUS_SENSOR_ID] = (byte)value;
            }
        }

        /// <summary>
        /// Exposed as a char. Only one byte is read, so the getter returns a value from 0 to 255.
        /// The setter passes the char's numeric value to the 1-byte helper.
        /// </summary>
        public char FlashProtectionStatus
        {
            get
            {
                return (char)GetLittleEndienData(m_MessageData, FLASH_PROTECTION_STATUS_OFFSET, 1);
            }
            set
            {
                SetLittleEndienData(m_MessageData, FLASH_PROTECTION_STATUS_OFFSET, value, 1);
            }
        }

        public MCModbusServiceMessageSensorFlashProtection(IECCollector ErrorCollector) :
                base(ErrorCollector)
        {
        }
    }

    public class MCModbusServiceMessageSensorSetFlashProtection : MCModbusServiceMessageSensorFlashProtection
    {
        public MCModbusServiceMessageSensorSetFlashProtection(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.SetSensorFlashProtection;
        }
    }

    public class MCModbusServiceMessageSensorSetFlashProtectionAnswer : MCModbusServiceMessageSensorFlashProtection
    {
        public MCModbusServiceMessageSensorSetFlashProtectionAnswer(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.SetSensorFlashProtectionAnswer;
        }
    }



    /// <summary>
    /// Base for the software loader messages. It uses offset 17 for the sensor ID, offset 10 for a
    /// one-byte type or sequence value, and offsets 11 to 14 for a four-byte validation value.
    /// </summary>
    public abstract class MCModbusServiceMessageSensorLoader : MCModbusServiceMessage
    {
        private const int MODBUS_SENSOR_ID = 17;
        private const int MODBUS_SENSOR_VALIDATION_TYPE = 10;
        private const int MODBUS_SENSOR_VALIDATION_VALUE = 11;
        


        /// <summary>
        /// Shares offset 10 with ValidationType, so the sequence number and the validation type are
        /// the same byte. The value is masked to 8 bits, so 257 is stored as 1.
        /// </summary>
        public uint SequenceID
        {
            get
            {
                return (uint)GetLittleEndienData(m_MessageData, MODBUS_SENSOR_VALIDATION_TYPE, 1);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_SENSOR_VALIDATION_TYPE, (int)value & 0xFF, 1);
            }
        }

        public int SensorID
        {
            get
            {
                return m_MessageData[MODBUS_SENSOR_ID];
            }
            set
            {
                m_MessageData[MODBUS_SENSOR_ID] = (byte)value;
            }
        }

        /// <summary>
        /// The numbers 1 and 2 are the byte values written to offset 10.
        /// </summary>
        public enum T_ValidationType
        {
            CheckSum = 1,
            SoftwareKey = 2
        }

        public T_ValidationType ValidationType
        {
            get
            {
                return (T_ValidationType)GetLittleEndienData(m_MessageData, MODBUS_SENSOR_VALIDATION_TYPE, 1);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_SENSOR_VALIDATION_TYPE, (int)value, 1);
            }
        }


        /// <summary>
        /// A 4-byte field at offsets 11 to 14. It covers byte 11, which the upload subclasses use
        /// for other purposes.
        /// </summary>
        public int ValidationValue
        {
            get
            {
                return GetLittleEndienData(m_MessageData, MODBUS_SENSOR_VALIDATION_VALUE, 4);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_SENSOR_VALIDATION_VALUE, value, 4);
            }
        }



        public MCModbusServiceMessageSensorLoader(IECCollector ErrorCollector) :
                base(ErrorCollector)
        {
        }
    }



    public class MCModbusServiceMessageSensorSwitchApplicationType : MCModbusServiceMessageSensorLoader
    {
        public MCModbusServiceMessageSensorSwitchApplicationType(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.SwitchSensorApplicationType;
        }
    }

    public class MCModbusServiceMessageSensorStartSoftwareUpload : MCModbusServiceMessageSensorLoader
    {
        /// <summary>
        /// Three version parts are packed as one byte at the inherited MODBUS_DATA_INDEX, one byte
        /// at offset 11 and two bytes at offset 12. Each setter masks its value to the field width.
        /// </summary>
        public uint SoftwareVersionFirstValue
        {
            get
            {
                return (uint)GetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, 1);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, (int)value & 0xFF, 1);
            }
        }

        public uint SoftwareVersionSecondValue
        {
            get
            {
                return (uint)GetLittleEndienData(m_MessageData, 11, 1);
            }
            set
            {
                SetLittleEndienData(m_MessageData, 11, (int)value & 0xFF, 1);
            }
        }

        public uint SoftwareVersionThirdValue
        {
            get
            {
                return (uint)GetLittleEndienData(m_MessageData, 12, 2);
            }
            set
            {
                // Masking to 0xFFFF keeps a value such as 70000 in two bytes: 70000 & 0xFFFF gives
                // 4464.
                SetLittleEndienData(m_MessageData, 12, (int)value & 0xFFFF, 2);
            }
        }

        public MCModbusServiceMessageSensorStartSoftwareUpload(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.StartSensorSoftwareUpload;
        }
    }

    /// <summary>
    /// The upload answer reports a one-byte status at the inherited data index.
    /// </summary>
    public class MCModbusServiceMessageSensorAnswerSoftwareUpload : MCModbusServiceMessageSensorLoader
    {
        public uint Status
        {
            get
            {
                return (uint)GetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, 1);
            }
            set
            {
                SetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, (int)value & 0xFF, 1);
            }
        }

        public MCModbusServiceMessageSensorAnswerSoftwareUpload(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.AnswerSensorSoftwareUpload;
        }
    }

    public class MCModbusServiceMessageSensorSetUploadData : MCModbusServiceMessageSensorLoader
    {
        /// <summary>
        /// Byte 11 sits just before the code payload, which starts at offset 12.
        /// </summary>
        public int DataMessageSensorID
        {
            get
            {
                return m_MessageData[11];
            }
            set
            {
                m_MessageData[11] = (byte)value;
            }
        }

        public MCModbusServiceMessageSensorSetUploadData(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.SetSensorUploadData;
            // Fixes the service message length at 50, which matches the 48 code bytes plus the two
            // bytes at offsets 10 and 11 before them.
            ServiceMessageLength = 50;
        }

        /// <summary>
        /// Copies the next chunk of SourceData into the payload and returns the index where the
        /// next call should start. A caller loops until the returned index equals
        /// SourceData.Length.
        /// </summary>
        public int SetCodeData(byte[] SourceData, int StartIndex)
        {
            int r_CurrentByte = 0;

            // Copies at most 48 bytes into offsets 12 to 59. On a short final chunk, the bytes
            // after the copied ones keep whatever they held before.
            for (r_CurrentByte = 0; r_CurrentByte < 48; ++r_CurrentByte)
            {
                // Stops at the end of the source. With a length of 100 and StartIndex 96, four
                // bytes are copied and the result is 100. If StartIndex is already at or past the
                // end, nothing is copied and StartIndex comes back unchanged.
                if (StartIndex + r_CurrentByte >= SourceData.Length)
                    break;

                m_MessageData[12 + r_CurrentByte] = SourceData[StartIndex + r_CurrentByte];
            }

            // r_CurrentByte holds the number of bytes actually copied, whether the loop ran to 48
            // or broke early.
            StartIndex += r_CurrentByte;

            return StartIndex;
        }
    }

    public class MCModbusServiceMessageSensorAnswerUploadData : MCModbusServiceMessageSensorLoader
    {
        public MCModbusServiceMessageSensorAnswerUploadData(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.AnswerSensorUploadData;
        }
    }

    public class MCModbusServiceMessageSensorIsSoftwareValid : MCModbusServiceMessageSensorLoader
    {
        /// <summary>
        /// Writes the validation type to offset 10 and the 4-byte value to offsets 11 to 14 at
        /// construction, so the request is ready to send.
        /// </summary>
        public MCModbusServiceMessageSensorIsSoftwareValid(T_ValidationType type, int ValidationValue, IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.IsSensorSoftwareValid;
            this.ValidationType = type;
            this.ValidationValue = ValidationValue;
        }
    }

    /// <summary>
    /// Sent with FunctionRequest and the SensorSoftwareValid sub command, without a payload set in
    /// the constructor.
    /// </summary>
    public class MCModbusServiceMessageSensorSoftwareValid : MCModbusServiceMessageSensorLoader
    {
        public MCModbusServiceMessageSensorSoftwareValid(IECCollector ErrorCollector) :
            base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.SensorSoftwareValid;
        }
    }


    /// <summary>
    /// Derives straight from the base message and adds only the sensor ID byte at offset 17. The
    /// (byte) cast in its setter keeps the low 8 bits.
    /// </summary>
    public class MCModbusServiceMessageSensorReset : MCModbusServiceMessage
    {
        private const int MODBUS_SENSOR_ID = 17;


        public int SensorID
        {
            get
            {
                return m_MessageData[MODBUS_SENSOR_ID];
            }
            set
            {
                m_MessageData[MODBUS_SENSOR_ID] = (byte)value;
            }
        }

        public MCModbusServiceMessageSensorReset(IECCollector ErrorCollector) :
                base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.ResetSensors;
        }
    }
}
