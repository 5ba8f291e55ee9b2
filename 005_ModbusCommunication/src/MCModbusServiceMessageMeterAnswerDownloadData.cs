/*
 * Answer carrying a download chunk: an address offset byte followed by seven data bytes, which
 * CopyData appends to a caller's buffer.
 */
using ErrorCollector;

namespace ModbusCommunication
{
	public class MCModbusServiceMessageMeterAnswerDownloadData : MCModbusServiceMessageMeterLoader
	{
		public byte AddressOffset
		{
            get { return (byte)GetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, 1); }
            set { SetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, value, 1); }
        }

        public MCModbusServiceMessageMeterAnswerDownloadData(IECCollector ErrorCollector)
            : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionResponse;
			SubCommandID = T_ModbusSubCommandID.AnswerCentralUnitDownloadData;
        }

        /// <summary>
        /// Copies the seven bytes after the AddressOffset byte into Data at TargetIndex, advancing
        /// TargetIndex once per copied byte so that repeated calls append. Bytes that would land
        /// past the end of Data are skipped: with TargetIndex 10 and Data.Length 14, only four
        /// bytes are copied and TargetIndex ends at 14.
        /// </summary>
        public void CopyData(ref int TargetIndex, byte[] Data)
        {
            for (int n = 0; n < 7; n++)
            {
                if (TargetIndex < Data.Length)
                {
                    Data[TargetIndex] = m_MessageData[n + MODBUS_DATA_INDEX + 1];
                    TargetIndex++;
                }
            }
        }
    }
}
