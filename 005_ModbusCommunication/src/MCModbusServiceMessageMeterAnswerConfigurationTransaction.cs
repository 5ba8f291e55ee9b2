using ErrorCollector;

namespace ModbusCommunication
{
	public class MCModbusServiceMessageMeterAnswerConfigurationTransaction : MCModbusServiceMessageMeterLoader
	{
		public uint Status
		{
            get { return (uint)GetLittleEndienData(m_MessageData, 0 + 10, 1); }
            set { SetLittleEndienData(m_MessageData, 0 + 10, (int)value & 0xFF, 1); }
        }

        /// <summary>
        /// The 2-byte checksum follows the status byte at bytes 11 and 12, little-endian.
        /// </summary>
        public ushort Checksum
        {
            get { return (ushort)GetLittleEndienData(m_MessageData, 0 + 11, 2); }
            set { SetLittleEndienData(m_MessageData, 0 + 11, value & 0xFFFF, 2); }
        }


        public MCModbusServiceMessageMeterAnswerConfigurationTransaction(IECCollector ErrorCollector) : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionResponse;
			SubCommandID = T_ModbusSubCommandID.AnswerCentralUnitConfigurationTransaction;
        }
    }
}
