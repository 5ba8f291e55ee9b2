/*
 * Request that carries one block of code bytes for an upload. The constructor sizes the buffer for
 * the payload, and SetCodeData fills the block from a source array and returns where the next
 * block starts, so callers can send the source in a loop.
 */
using ErrorCollector;

namespace ModbusCommunication
{
	public class MCModbusServiceMessageMeterSetUploadData : MCModbusServiceMessageMeterLoader
    {
        /// <summary>
        /// Sets how many bytes SetCodeData copies per call; one payload slot is not filled by code
        /// bytes.
        /// </summary>
        private int m_PayloadDataSize;

        public MCModbusServiceMessageMeterSetUploadData(IECCollector ErrorCollector, int PayloadDataSize = 8) : base(ErrorCollector)
		{
            m_PayloadDataSize = PayloadDataSize;
            const int MAXIMAL_PAYLOAD_DATA_SIZE = 70;
            if (PayloadDataSize > MAXIMAL_PAYLOAD_DATA_SIZE)
            {
                PayloadDataSize = MAXIMAL_PAYLOAD_DATA_SIZE;
            }
            // Grows the buffer when the payload plus 20 bytes would not fit, e.g. PayloadDataSize
            // 64 needs 84 bytes.
            if (m_MessageData.Length < (m_PayloadDataSize + 20))
            {
                m_MessageData = new byte[m_PayloadDataSize + 20];
            }

            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.SetCentralUnitUploadData;
        }

        /// <summary>
        /// Copies up to m_PayloadDataSize - 1 bytes from SourceData, starting at StartIndex, into
        /// the buffer from index 11 onward, and returns the index of the next unsent byte. With the
        /// default size 8, StartIndex 0 and a 20-byte source, seven bytes are copied and 7 is
        /// returned; when only 3 bytes remain, only those 3 are copied.
        /// </summary>
        public int SetCodeData(byte[] SourceData, int StartIndex)
        {
            int n = 0;
            int SetDataIndex = 0;

            for (n = 0; n < (m_PayloadDataSize - 1); n++)
            {
                if ((StartIndex + n) >= SourceData.Length)
                    break;

                SetDataIndex++;
                m_MessageData[11 + n] = SourceData[StartIndex + n];
            }

            // The length is the number of copied bytes plus one, e.g. 7 copied bytes give 8.
            ServiceMessageLength = (SetDataIndex+1);

            return StartIndex + n;
        }
    }
}
