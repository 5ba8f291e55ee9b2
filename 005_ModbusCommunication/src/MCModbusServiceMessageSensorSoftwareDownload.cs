using System;
using System.Linq;
using ErrorCollector;

namespace ModbusCommunication
{
    /// <summary>
    /// Message definitions from the sensor loader to start software download
    /// Description from document "edh 671 cy10.pdf"
    /// </summary>
    public class MCModbusServiceMessageSensorStartSoftwareDownload : MCModbusServiceMessageSensorLoader
    {
        /// <summary>
        /// Gets or sets the software version first value
        /// </summary>
        /// <value>The software version first value.</value>
        public UInt32 SoftwareVersionFirstValue
        {
            // The first and second version values take one byte each, at offsets 10 and 11. The
            // third takes two bytes at 12 and 13.
            get { return (UInt32)MCModbusMessage.GetLittleEndienData(m_MessageData, 10, 1); }
            // Masking keeps only the low byte, so 300 is stored and read back as 44.
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 10, (Int32)value & 0xFF, 1); }
        }

        /// <summary>
        /// Gets or sets the software version second value
        /// </summary>
        /// <value>The software version second value.</value>
        public UInt32 SoftwareVersionSecondValue
        {
            get { return (UInt32)MCModbusMessage.GetLittleEndienData(m_MessageData, 11, 1); }
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 11, (Int32)value & 0xFF, 1); }
        }

        /// <summary>
        /// Gets or sets the software version third value
        /// </summary>
        /// <value>The software version third value.</value>
        public UInt32 SoftwareVersionThirdValue
        {
            get { return (UInt32)MCModbusMessage.GetLittleEndienData(m_MessageData, 12, 2); }
            // The value is stored little-endian over two bytes. 0x0102 goes out as 02 01, and
            // 70000 is truncated to 4464.
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 12, (Int32)value & 0xFFFF, 2); }
        } 
        #region cTor

        /// <summary>
        /// Initializes a new instance of the <see cref="MCModbusServiceMessageSensorStartSoftwareDownload"/> class.
        /// </summary>
        /// <param name="ErrorCollector">The error collector.</param>
        public MCModbusServiceMessageSensorStartSoftwareDownload(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            // Each message type is identified only by this command and subcommand pair, so
            // changing either one makes the message a different telegram.
            this.CommandID = MCModbusMessage.T_ModbusCommandID.FunctionRequest;
            this.SubCommandID = MCModbusMessage.T_ModbusSubCommandID.StartSensorSoftwareDownload;
        } 
        #endregion
    }

    /// <summary>
    /// Message definitions from the sensor loader download software response
    /// Description from document "edh 671 cy10.pdf"
    /// </summary>
    public class MCModbusServiceMessageSensorAnswerSoftwareDownload : MCModbusServiceMessageSensorLoader
    {
        #region public properties

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public UInt32 Status
        {
            // The status is a single byte at offset 10, so any value above 255 loses its upper
            // bits.
            get { return (UInt32)MCModbusMessage.GetLittleEndienData(m_MessageData, 10, 1); }
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 10, (Int32)value & 0xFF, 1); }
        } 
        #endregion

        #region cTor

        /// <summary>
        /// Initializes a new instance of the <see cref="MCModbusServiceMessageSensorAnswerSoftwareDownload"/> class.
        /// </summary>
        /// <param name="ErrorCollector">The error collector.</param>
        public MCModbusServiceMessageSensorAnswerSoftwareDownload(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = MCModbusMessage.T_ModbusCommandID.FunctionResponse;
            this.SubCommandID = MCModbusMessage.T_ModbusSubCommandID.AnswerSensorSoftwareDownload;
        } 
        #endregion
    }

    /// <summary>
    /// Message definitions from the sensor loader to start software data
    /// Description from document "edh 671 cy10.pdf", Chapter: 6.1.1.4 Start Software Data Request Message 
    /// </summary>
    public class MCModbusServiceMessageSensorStartSoftwareData : MCModbusServiceMessageSensorLoader
    {
        #region public properties

        /// <summary>
        /// Gets or sets the data message sensor ID. With this ID the packages will be checked if they are really for the sensor.
        /// </summary>
        /// <value>The data message sensor ID.</value>
        public int DataMessageSensorID
        {
            // The sensor ID sits at byte 11, just before the code data that begins at 12. The
            // setter keeps only the low 8 bits, so 300 is stored as 44.
            get { return this.m_MessageData[11]; }
            set { this.m_MessageData[11] = (byte)value; }
        }
        #endregion


        #region cTor

        /// <summary>
        /// Initializes a new instance of the <see cref="MCModbusServiceMessageSensorStartSoftwareData"/> class.
        /// </summary>
        /// <param name="ErrorCollector">The error collector.</param>
        public MCModbusServiceMessageSensorStartSoftwareData(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = MCModbusMessage.T_ModbusCommandID.FunctionRequest;
            this.SubCommandID = MCModbusMessage.T_ModbusSubCommandID.StartSensorSoftwareData;
            // This length is fixed and does not depend on how many code bytes SetCodeData copied.
            ServiceMessageLength = 50;
        }

        /// <summary>
        /// Sets the 48 code data bytes for a configuration data request message telegram
        /// </summary>
        /// <param name="SourceData">The source data which shall be copied into the message</param>
        /// <param name="StartIndex">The start index of the data to copied</param>
        /// <returns>If Source data byte count is less than 48 the is new start index of the data not yet displayed</returns>
        public int SetCodeData(byte[] SourceData, int StartIndex)
        {
            // Copies up to 48 bytes to message offsets 12 to 59 and returns the index of the next
            // source byte. With a 100-byte source and a start of 96, it copies 4 bytes and returns
            // 100. Bytes after the copied ones keep whatever the previous package left there.
            int k = 0;

            for (k = 0; k < 48; k++)
            {
                // Stops at the end of the source, so the last package may be partial. A start
                // index past the end copies nothing and is returned unchanged.
                if (StartIndex + k >= SourceData.Length)
                    break;
                this.m_MessageData[12 + k] = SourceData[StartIndex + k];
            }
            return StartIndex + k;
        } 
        #endregion
    }
   

    /// <summary>
    /// Message definitions from the sensor loader start software data response
    /// Description from document "edh 671 cy10.pdf", Chapter 6.1.1.5 Start Software Data Response Message
    /// </summary>
    public class MCModbusServiceMessageSensorAnswerSoftwareData : MCModbusServiceMessageSensorLoader
    {
        #region cTor

        /// <summary>
        /// Initializes a new instance of the <see cref="MCModbusServiceMessageSensorAnswerSoftwareData"/> class.
        /// </summary>
        /// <param name="ErrorCollector">The error collector.</param>
        public MCModbusServiceMessageSensorAnswerSoftwareData(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = MCModbusMessage.T_ModbusCommandID.FunctionResponse;
            this.SubCommandID = MCModbusMessage.T_ModbusSubCommandID.AnswerSensorSoftwareData;
        } 
        #endregion
    }

    /// <summary>
    /// Message definitions from the meter loader to start software download
    /// Description from document "edh 671 cy10.pdf" cChapter: 6.1.2.1 Start Software Download Data Request Message
    /// </summary>
    public class MCModbusServiceMessageMeterStartSoftwareDownload : MCModbusServiceMessageMeterLoader
    {
        #region public properties

        /// <summary>
        /// Gets or sets the start address.
        /// </summary>
        /// <value>The start address.</value>
        public UInt32 Startaddress
        {
            // The start address uses offsets 10 to 13 and the end address 14 to 17, both
            // little-endian. The cast to Int32 only reinterprets the bits, so addresses above
            // Int32.MaxValue still keep their byte pattern.
            get { return (UInt32)MCModbusMessage.GetLittleEndienData(m_MessageData, 10, 4); }
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 10, (Int32)value, 4); }
        }

        /// <summary>
        /// Gets or sets the end address.
        /// </summary>
        /// <value>The end address.</value>
        public UInt32 Endaddress
        {
            get { return (UInt32)MCModbusMessage.GetLittleEndienData(m_MessageData, 14, 4); }
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 14, (Int32)value, 4); }
        } 
        #endregion

        #region cTor

        /// <summary>
        /// Initializes a new instance of the <see cref="MCModbusServiceMessageMeterStartSoftwareDownload"/> class.
        /// </summary>
        /// <param name="ErrorCollector">The error collector.</param>
        public MCModbusServiceMessageMeterStartSoftwareDownload(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = MCModbusMessage.T_ModbusCommandID.FunctionRequest;
            this.SubCommandID = MCModbusMessage.T_ModbusSubCommandID.StartSoftwareDownload;
        } 
        #endregion
    }

    /// <summary>
    /// Message definitions from the meter loader download software response
    /// Description from document "edh 671 cy10.pdf", Chapter: 6.1.2.1 Start 
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerSoftwareDownload : MCModbusServiceMessageMeterLoader
    {
        #region public properties

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public UInt32 Status
        {
            get { return (UInt32)MCModbusMessage.GetLittleEndienData(m_MessageData, 10, 1); }
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 10, (Int32)value & 0xFF, 1); }
        } 
        #endregion

        #region cTor

        /// <summary>
        /// Initializes a new instance of the <see cref="MCModbusServiceMessageMeterAnswerSoftwareDownload"/> class.
        /// </summary>
        /// <param name="ErrorCollector">The error collector.</param>
        public MCModbusServiceMessageMeterAnswerSoftwareDownload(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = MCModbusMessage.T_ModbusCommandID.FunctionResponse;
            this.SubCommandID = MCModbusMessage.T_ModbusSubCommandID.AnswerSoftwareDownload;
        } 
        #endregion
    }

    /// <summary>
    /// Message definitions from the meter loader to clear, checksum, start download and download configuration data
    /// Description from document "edh 671 cy10.pdf"
    /// </summary>
    public class MCModbusServiceMessageMeterStartConfigurationDownload : MCModbusServiceMessageMeterLoader
    {
        /// <summary>
        /// These numeric values are the codes written into byte 10 of the request.
        /// </summary>
        public enum T_ConfigurationDownloadFunctionType
        {
            /// <summary>
            /// Checksum of the meter software shall be calculated and send back in a response message
            /// </summary>
            Checksum = 1,
            /// <summary>
            /// Clear the meter configuration memory
            /// </summary>
            Clear = 0x02,
            /// <summary>
            /// Start dowloading the ocnfiguration data
            /// </summary>
            Start = 0x03,
            /// <summary>
            /// Download one configuration data package
            /// </summary>
            Download = 0x04,
        }

        #region public properties

        /// <summary>
        /// Gets or sets the type of the function.
        /// </summary>
        /// <value>The type of the function.</value>
        public T_ConfigurationDownloadFunctionType FunctionType
        {
            // Any raw byte is cast straight to the enum, so a value outside 1 to 4 becomes an
            // unnamed enum value instead of an error.
            get { return (T_ConfigurationDownloadFunctionType)MCModbusMessage.GetLittleEndienData(m_MessageData, 10, 1); }
            // Unlike the other setters, this one applies no mask before writing a single byte.
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 10, (Int32)value, 1); }
        }

        /// <summary>
        /// Gets or sets the configuration page index which shall be downloaded now in the next page telegram
        /// </summary>
        /// <value>The configuration page.</value>
        public UInt32 ConfigurationPage
        {
            // The page index is a single byte at offset 11, so only pages 0 to 255 can be
            // addressed.
            get { return (UInt32)MCModbusMessage.GetLittleEndienData(m_MessageData, 11, 1); }
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 11, (Int32)value & 0xFF, 1); }
        } 
        #endregion

        #region cTor

        /// <summary>
        /// Initializes a new instance of the <see cref="MCModbusServiceMessageMeterStartConfigurationDownload"/> class.
        /// </summary>
        /// <param name="ErrorCollector">The error collector.</param>
        public MCModbusServiceMessageMeterStartConfigurationDownload(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = MCModbusMessage.T_ModbusCommandID.FunctionRequest;
            this.SubCommandID = MCModbusMessage.T_ModbusSubCommandID.StartConfigurationDownload;
        } 
        #endregion
    }

    /// <summary>
    /// Message definitions from the meter loader to clear, checksum, start download and download configuration data
    /// Description from document "edh 671 cy10.pdf"
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerConfigurationDownload : MCModbusServiceMessageMeterLoader
    {
        #region public properties

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public UInt32 Status
        {
            get { return (UInt32)MCModbusMessage.GetLittleEndienData(m_MessageData, 10, 1); }
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 10, (Int32)value & 0xFF, 1); }
        }

        /// <summary>
        /// Gets or sets the checksum.
        /// </summary>
        /// <value>The checksum.</value>
        public UInt16 Checksum
        {
            // The checksum follows the status byte and occupies offsets 11 and 12, little-endian.
            get { return (UInt16)MCModbusMessage.GetLittleEndienData(m_MessageData, 11, 2); }
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 11, (Int32)value & 0xFFFF, 2); }
        } 
        #endregion

        #region cTor

        /// <summary>
        /// Initializes a new instance of the <see cref="MCModbusServiceMessageMeterAnswerConfigurationDownload"/> class.
        /// </summary>
        /// <param name="ErrorCollector">The error collector.</param>
        public MCModbusServiceMessageMeterAnswerConfigurationDownload(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = MCModbusMessage.T_ModbusCommandID.FunctionResponse;
            this.SubCommandID = MCModbusMessage.T_ModbusSubCommandID.AnswerConfigurationDownload;
        } 
        #endregion
    }

    /// <summary>
    /// Message definitions from the meter loader to request the configuration data upload
    /// Description from document "edh 671 cy10.pdf"
    /// </summary>
    public class MCModbusServiceMessageMeterConfigurationUpload : MCModbusServiceMessageMeterLoader
    {
        #region public properties

        /// <summary>
        /// Gets or sets the address offset which shall by requested
        /// </summary>
        /// <value>The address offset.</value>
        public byte AddressOffset
        {
            // The offset is one byte at position 10. A byte value needs no mask.
            get { return (byte)MCModbusMessage.GetLittleEndienData(m_MessageData, 10, 1); }
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 10, value, 1); }
        } 
        #endregion

        #region cTor

        /// <summary>
        /// Initializes a new instance of the <see cref="MCModbusServiceMessageMeterConfigurationUpload"/> class.
        /// </summary>
        /// <param name="ErrorCollector">The error collector.</param>
        public MCModbusServiceMessageMeterConfigurationUpload(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = MCModbusMessage.T_ModbusCommandID.FunctionRequest;
            this.SubCommandID = MCModbusMessage.T_ModbusSubCommandID.ConfigurationUpload;
        } 
        #endregion
    }

    /// <summary>
    /// Message definitions from the meter loader to answer the configuration data upload indication
    /// Description from document "edh 671 cy10.pdf"
    /// Chapter: ?6.1.2.5.2
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerConfiguratioUpload : MCModbusServiceMessageMeterLoader
    {
        #region public properties

        /// <summary>
        /// Gets a copy of the Configuration data which has been received with the message.
        /// </summary>
        /// <param name="TargetIndex">Start index of the target data array.</param>
        /// <param name="Data">Destination data, where to copy the data to.</param>
        public void CopyData(ref int TargetIndex, byte[] Data)
        {
            // Copies at most seven bytes, taken from message offsets 11 to 17, right after the
            // address offset byte at 10. TargetIndex is passed by ref and moves forward only for
            // bytes actually stored, so repeated calls fill Data one answer after another. Once
            // TargetIndex reaches Data.Length, the remaining bytes are dropped without any error.
            for (int Index = 0; Index < 8 - 1; Index++)
            {
                if (TargetIndex < Data.Length)
                {
                    Data[TargetIndex] = m_MessageData[11 + Index];
                    TargetIndex++;
                }
            }
        }


        /// <summary>
        /// Gets or sets the address offset which shall by requested
        /// </summary>
        /// <value>The address offset.</value>
        public byte AddressOffset
        {
            // The answer echoes the address offset at the same position as the request, with the
            // configuration bytes following from offset 11.
            get { return (byte)MCModbusMessage.GetLittleEndienData(m_MessageData, 10, 1); }
            set { MCModbusMessage.SetLittleEndienData(m_MessageData, 10, value, 1); }
        } 

        #endregion

        #region cTor

        /// <summary>
        /// Initializes a new instance of the <see cref="MCModbusServiceMessageMeterAnswerConfiguratioUpload"/> class.
        /// </summary>
        /// <param name="ErrorCollector">The error collector.</param>
        public MCModbusServiceMessageMeterAnswerConfiguratioUpload(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            this.CommandID = MCModbusMessage.T_ModbusCommandID.FunctionResponse;
            this.SubCommandID = MCModbusMessage.T_ModbusSubCommandID.AnswerConfigurationUpload;
        } 
        #endregion
    }
}
