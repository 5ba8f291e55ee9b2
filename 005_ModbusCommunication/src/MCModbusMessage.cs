/*
 * Defines the shared frame buffer and byte layout for Modbus messages sent over TCP or a serial
 * line, plus little- and big-endian helpers. Every message keeps its own 300-byte array. The unit
 * address sits at index 6 and the function code at index 7 in both transports: TCP frames use
 * bytes 0–5 for their header, while serial frames start at index 6 and leave those bytes unused.
 * Subclasses report their length from the address byte through GetModbusMessageLength.
 * IsMessageComplete adds the transport's header, or the start offset and footer, to decide whether
 * enough bytes have arrived. Subclass field accessors read and write fixed offsets of the same
 * buffer.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public abstract class MCModbusMessage
    {
        /// <summary>
        /// Upper bound on sensor serial numbers in one identification answer; a larger count is
        /// treated there as no numbers at all.
        /// </summary>
        public const int MAXSENORSCOUNT = 30;
        /// <summary>
        /// Size of every message buffer; all field offsets used by subclasses must stay below it.
        /// </summary>
        public const int MAXMESSAGELENGTH = 300;

        /// <summary>
        /// Function codes stored at index 7. ReadRegister and ReadRegisterError follow standard
        /// Modbus, where the error reply is the request code with its top bit set (0x03 | 0x80);
        /// FunctionRequest and FunctionResponse carry a sub-command at index 8.
        /// </summary>
        public enum T_ModbusCommandID
        {
            ReadRegister = 0x03,
            FunctionRequest = 0x47,
            FunctionResponse = 0x48,
            ReadRegisterError = 0x83
        };

        /// <summary>
        /// Sub-commands stored at index 8 of FunctionRequest/FunctionResponse frames, mostly a
        /// request value followed by its answer value. The numbers overlap the function codes
        /// (SetCentralUnitUploadData and FunctionRequest are both 0x47) but live in a different
        /// byte.
        /// </summary>
        public enum T_ModbusSubCommandID
        {
            SetSensorID = 0x01,
            GetSensorID = 0x02,
            SensorID = 0x03,
            SetSensorSerialNumber = 0x04,
            SetCurrentCalibrationValue = 0x05,
            GetCurrentCalibrationValue = 0x06,
            CurrentCalibrationValue = 0x07,
            SetCurrentPolarity = 0x08,
            GetCurrentPolarity = 0x09,
            CurrentPolarity = 0x0A,
            SetVoltagePhase = 0x0B,
            GetVoltagePhase = 0x0C,
            VoltagePhase = 0x0D,
            SetDateCode = 0x0E,
            GetDateCode = 0x0F,
            DateCode = 0x10,
            GetSensorArticleNumber = 0x11,
            SensorArticleNumber = 0x12,
            GetSoftwareVersion = 0x13,
            SoftwareVersion = 0x14,
            SetBlinkMode = 0x15,
            BlinkMode = 0x16,
            StartIdentification = 0x17,
            StartIdentificationAnswer = 0x18,
            GetIdentification = 0x19,
            GetIdentificationAnswer = 0x1A,
            SetVoltageCalibrationValue = 0x1F,
            GetVoltageCalibrationValue = 0x20,
            VoltageCalibrationValueAnswer = 0x21,
            SetVoltagePolarity = 0x22,
            GetVoltagePolarity = 0x23,
            VoltagePolarityAnswer = 0x24,
            SetIP = 0x25,
            GetIP = 0x26,
            IPAnswer = 0x27,
            SetMeterSerialNumber = 0x28,
            GetMeterSerialNumber = 0x29,
            MeterSerialNumber = 0x2A,
            SetMeterID = 0x2B,
            GetMeterID = 0x2C,
            MeterIDAnswer = 0x2D,
            SetMeterDate = 0x2E,
            GetMeterDate = 0x2F,
            MeterDateAnswer = 0x30,
            SetMeterArticle = 0x31,
            GetMeterArticle = 0x32,
            MeterArticleAnswer = 0x33,
            GetMeterVersion = 0x34,
            MeterVersionAnswer = 0x35,
            SetMAC = 0x36,
            GetMAC = 0x37,
            MACAnswer = 0x38,
            SensorSynchronized = 0x39,
            ControlSyncFlag = 0x3A,
            ResetSensors = 0x3B,
            SetSensorArticleNumber = 0x3C,
            SetSensorBoardInfo = 0x3E,
            GetSensorBoardInfo = 0x3F,
            SensorBoardInfo = 0x40,
            SetMeterBoardInfo = 0x41,
            GetMeterBoardInfo = 0x42,
            MeterBoardInfo = 0x43,
            SwitchApplicationType = 0x44,
            StartCentralUnitSoftwareUpload = 0x45,
            AnswerCentralUnitSoftwareUpload = 0x46,
            SetCentralUnitUploadData = 0x47,
            AnswerCentralUnitUploadData = 0x48,
            SetMeterOperationMode = 0x49,
            GetMeterOperationMode = 0x4A,
            MeterOperationMode = 0x4B,
            SwitchSensorApplicationType = 0x4C,
            StartSensorSoftwareUpload = 0x4D,
            AnswerSensorSoftwareUpload = 0x4E,
            SetSensorUploadData = 0x4F,
            AnswerSensorUploadData = 0x50,
            ResetCentralUnit = 0x51,
            ResetCentralUnitAnswer = 0x52,
            GetSensorOperationMode = 0x53,
            SensorOperationMode = 0x54,
            SetMeterFlashProtection = 0x55,
            SetMeterFlashProtectionAnswer = 0x56,
            SetSensorFlashProtection = 0x57,
            SetSensorFlashProtectionAnswer = 0x58,
            StartCentralUnitConfigurationTransaction = 0x59,
            AnswerCentralUnitConfigurationTransaction = 0x5A,
            GetCentralUnitDownloadData = 0x5B,
            AnswerCentralUnitDownloadData = 0x5C,
            GetMeterFirmwareVersion = 0x5D,
            MeterFirmwareVersionAnswer = 0x5E,
            GetSensorFirmwareVersion = 0x5F,
            SensorFirmwareVersionAnswer = 0x60,
            SetSerialResponseDelay = 0x61,
            GetSerialResponseDelay = 0x62,
            SerialResponseDelay = 0x63,
            DiagnosisRequest = 0x64,
            DiagnosisResponse = 0x65,
            ResetEnergyCounter = 0x66,
            ResetEnergyCounterAnswer = 0x67,
            SensorDiagnosisRequest = 0x68,
            SensorDiagnosisResponse = 0x69,
            DiagnosisDataMessage = 0x6A,
            SetMeterSubnetMask = 0x6B,
            GetMeterSubnetMask = 0x6C,
            MeterSubnetMaskAnswer = 0x6D,
            SetMeterGateway = 0x6E,
            GetMeterGateway = 0x6F,
            MeterGatewayAnswer = 0x70,
            SetCentralUnitHardwareProvider = 0x73,
            GetCentralUnitHardwareProvider = 0x74,
            CentralUnitHardwareProvider = 0x75,
            SetSensorHardwareProvider = 0x76,
            GetSensorHardwareProvider = 0x77,
            SensorHardwareProvider = 0x78,
            IsCentralUnitSoftwareValid = 0x79,
            CentralUnitSoftwareValid = 0x7A,
            IsSensorSoftwareValid = 0x7B,
            SensorSoftwareValid = 0x7C,
            SetSerialConfig = 0x7D,
            GetSerialConfig = 0x7E,
            SerialConfig = 0x7F,
            SetNTPServerData = 0x80,
            GetNTPServerData = 0x81,
            NTPServerData = 0x82
        };

        /// <summary>
        /// TCP (MBAP) header offsets: transaction id at 0, protocol id at 2 and length at 4, each
        /// two bytes, which makes the six-byte header in front of the unit address.
        /// </summary>
        public const int TCP_TRANSACTIONINDEX = 0;
        public const int TCP_PROTOCOLLINDEX = 2;
        public const int TCP_MESSAGELENGTHINDEX = 4;

        public const int TCP_START_INDEX = 0;
        /// <summary>
        /// Serial frames are placed at index 6 so the address and function code land on the same
        /// indices as in TCP frames; bytes 0–5 stay unused.
        /// </summary>
        public const int SERIAL_START_INDEX = 6;

        public const int MODBUS_ID_INDEX = 6;
        public const int TCP_HEADERLENGTH = 6;
        public const int SERIAL_HEADERLENGTH = 0;

        /// <summary>
        /// Two trailing bytes after a serial payload, counted in the completeness check.
        /// </summary>
        public const int SERIAL_FOOTERLENGTH = 2;

        public const int MODBUS_ADDRESS_INDEX = 6;
        public const int MODBUS_FUNCTIONINDEX = 7;
        /// <summary>
        /// First payload byte of service messages; in a read request it coincides with the register
        /// count's high byte.
        /// </summary>
        public const int MODBUS_DATA_INDEX = 10;

        /// <summary>
        /// Allocated once per instance and never resized; MessageData returns this same array, so
        /// callers fill it or send it directly.
        /// </summary>
        protected byte[] m_MessageData = new byte[MAXMESSAGELENGTH];

        protected IECCollector m_ErrorCollector;

        /// <summary>
        /// Length from the address byte (index 6) to the end of the payload, excluding any TCP
        /// header or serial footer.
        /// </summary>
        abstract public int GetModbusMessageLength();

        public MCModbusMessage(IECCollector ErrorCollector)
        {
            m_ErrorCollector = ErrorCollector;
        }

        /// <summary>
        /// LoadedData is compared with the frame's end position in the buffer, so over serial the
        /// six unused leading positions count too. Example: a read request of length 6 is complete
        /// at 6 + 6 = 12 bytes over TCP and at 6 + 6 + 2 = 14 over serial.
        /// </summary>
        public virtual bool IsMessageComplete(int LoadedData, bool ModbusOverSerialLine)
        {
            int MessageLenth = GetModbusMessageLength();
            if (ModbusOverSerialLine == true)
            {
                // Serial Start Position
                MessageLenth += SERIAL_START_INDEX;

 
                // Footer
                MessageLenth += SERIAL_FOOTERLENGTH;
            }
            else
            {
                MessageLenth += TCP_HEADERLENGTH;
            }

            if (LoadedData < MessageLenth)
                return false;

            return true;
        }

        /// <summary>
        /// Raw byte at index 7; any byte value casts to the enum, including values that have no
        /// named member.
        /// </summary>
        public T_ModbusCommandID CommandID
        {
            get { return (T_ModbusCommandID)m_MessageData[MODBUS_FUNCTIONINDEX]; }
            set { m_MessageData[MODBUS_FUNCTIONINDEX] = (byte)value; }
        }

        public byte[] MessageData
        {
            get { return m_MessageData; }
        }


        /// <summary>
        /// Writes Value least significant byte first, so 0x1234 with width 2 gives Data[Offset] =
        /// 0x34 and Data[Offset+1] = 0x12. Bytes beyond the width are dropped, and width 3 or any
        /// width other than 1, 2 or 4 writes nothing.
        /// </summary>
        public static void SetLittleEndienData(byte[] Data, int Offset, int Value, int ByteWidth)
        {
            switch (ByteWidth)
            {
                case 1:
                    Data[Offset] = (byte)(Value & 0xff);
                    break;
                case 2:
                    Data[Offset] = (byte)(Value & 0xff);
                    Value >>= 8;
                    Data[Offset+1] = (byte)(Value & 0xff);
                    break;
                case 4:
                    Data[Offset] = (byte)(Value & 0xff);
                    Value >>= 8;
                    Data[Offset+1] = (byte)(Value & 0xff);
                    Value >>= 8;
                    Data[Offset+2] = (byte)(Value & 0xff);
                    Value >>= 8;
                    Data[Offset+3] = (byte)(Value & 0xff);
                    break;
                case 3:
                    break;
            }
        }

        /// <summary>
        /// Assembles ByteWidth bytes, least significant first, into an int; widths other than 1–4
        /// return 0. With width 4, a top byte of 0x80 or more lands in the sign bit, so the result
        /// is negative.
        /// </summary>
        public static int GetLittleEndienData(byte[] Data, int Offset, int ByteWidth)
        {
            int Retval = 0;
            switch (ByteWidth)
            {
                case 1:
                    Retval = Data[Offset];
                    break;
                case 2:
                    Retval = Data[Offset] + (Data[Offset + 1] << 8);
                    break;
                case 3:
                    Retval = Data[Offset] + (Data[Offset + 1] << 8) + (Data[Offset + 2] << 16);
                    break;
                case 4:
                    Retval = Data[Offset] + (Data[Offset + 1] << 8) + (Data[Offset + 2] << 16) + (Data[Offset + 3] << 24);
                    break;
            }

            return Retval;
        }

        /// <summary>
        /// Mirror of SetLittleEndienData with the most significant byte first: 0x1234 with width 2
        /// gives Data[Offset] = 0x12 and Data[Offset+1] = 0x34. Width 3 and unsupported widths
        /// write nothing.
        /// </summary>
        public static void SetBigEndienData(byte[] Data, int Offset, int Value, int ByteWidth)
        {
            switch (ByteWidth)
            {
                case 1:
                    Data[Offset] = (byte)(Value & 0xff);
                    break;
                case 2:
                    Data[Offset+1] = (byte)(Value & 0xff);
                    Value >>= 8;
                    Data[Offset] = (byte)(Value & 0xff);
                    break;
                case 4:
                    Data[Offset+3] = (byte)(Value & 0xff);
                    Value >>= 8;
                    Data[Offset+2] = (byte)(Value & 0xff);
                    Value >>= 8;
                    Data[Offset+1] = (byte)(Value & 0xff);
                    Value >>= 8;
                    Data[Offset] = (byte)(Value & 0xff);
                    break;
                case 3:
                    break;
            }
        }

        /// <summary>
        /// Big-endian counterpart of GetLittleEndienData: widths 1–4 are supported and any other
        /// width returns 0. With width 4 the result can also come out negative.
        /// </summary>
        public static int GetBigEndienData(byte[] Data, int Offset, int ByteWidth)
        {
            int Retval = 0;
            switch (ByteWidth)
            {
                case 1:
                    Retval = Data[Offset];
                    break;
                case 2:
                    Retval = Data[Offset+1] + (Data[Offset] << 8);
                    break;
                case 3:
                    Retval = Data[Offset+2] + (Data[Offset + 1] << 8) + (Data[Offset] << 16);
                    break;
                case 4:
                    Retval = Data[Offset+3] + (Data[Offset + 2] << 8) + (Data[Offset+1] << 16) + (Data[Offset] << 24);
                    break;
            }

            return Retval;
        }
    }
}
