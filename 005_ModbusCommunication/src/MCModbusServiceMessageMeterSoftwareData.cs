using System;
using System.Linq;
using ErrorCollector;

namespace ModbusCommunication
{
    /// <summary>
    /// Message definitions from the meter loader to start download software data and download software data
    /// Description from document "edh 671 cy10.pdf", Chapter: 6.1.2.3 Start Software Data Request Message
    /// </summary>
    public class MCModbusServiceMessageMeterStartSoftwareData : MCModbusServiceMessageMeterLoader
    {
        #region cTor

        /// <summary>
        /// Initializes a new instance of the <see cref="MCModbusServiceMessageMeterStartSoftwareData"/> class.
        /// </summary>
        /// <param name="ErrorCollector">The error collector.</param>
        public MCModbusServiceMessageMeterStartSoftwareData(IECCollector ErrorCollector, int PayloadDataSize = 8)
            : base(ErrorCollector)
        {
            // The payload size is capped at 70. The buffer is only ever grown to payload + 20
            // bytes, never shrunk.
            this.m_PayloadDataSize = PayloadDataSize;
            if (this.m_PayloadDataSize > 70)
                this.m_PayloadDataSize = 70;
            // The buffer is replaced before the command IDs are set. Swapping it afterwards would
            // discard them, because the new array starts zeroed.
            if (m_MessageData.Length < this.m_PayloadDataSize + 20)
                this.m_MessageData = new byte[this.m_PayloadDataSize + 20];

            this.CommandID = MCModbusMessage.T_ModbusCommandID.FunctionRequest;
            this.SubCommandID = MCModbusMessage.T_ModbusSubCommandID.StartSoftwareData;
        } 
        #endregion

        /// <summary>
        /// Copies up to m_PayloadDataSize - 1 bytes starting at message offset 11 and returns the
        /// index of the next source byte to send. With the default payload size of 8 and a 20-byte
        /// source starting at 14, it copies 6 bytes, returns 20, and sets ServiceMessageLength to
        /// 7. A start index at or past the end copies nothing and gives a length of 1.
        /// </summary>
        public int SetCodeData(byte[] SourceData, int StartIndex)
        {
            int Byte = 0;
            int Length = 0;

            for (Byte = 0; Byte < m_PayloadDataSize - 1; Byte++)
            {
                if (StartIndex + Byte >= SourceData.Length)
                    break;
                Length++;
                m_MessageData[11 + Byte] = SourceData[StartIndex + Byte];
            }
            // The extra byte is counted on top of the copied code bytes. This length tracks each
            // package, so a short last package gets a shorter telegram.
            ServiceMessageLength = Length + 1;
            return StartIndex + Byte;
        }

        private Int32 m_PayloadDataSize = 8;
    }

    /// <summary>
    /// Message definitions from the meter loader to answer software download data download software data
    /// Description from document "edh 671 cy10.pdf"
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerSoftwareData : MCModbusServiceMessageMeterLoader
    {
        #region cTor

        /// <summary>
        /// Initializes a new instance of the <see cref="MCModbusServiceMessageMeterAnswerSoftwareData"/> class.
        /// </summary>
        /// <param name="ErrorCollector">The error collector.</param>
        public MCModbusServiceMessageMeterAnswerSoftwareData(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            // This response carries no fields beyond the inherited header.
            this.CommandID = MCModbusMessage.T_ModbusCommandID.FunctionResponse;
            this.SubCommandID = MCModbusMessage.T_ModbusSubCommandID.AnswerSoftwareData;
        } 
        #endregion 
    }
}
