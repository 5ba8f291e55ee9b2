/*
 * Answer to a configuration transaction, exposing a one-byte status at the loader data index and a
 * two-byte checksum right after it.
 */
using ErrorCollector;

namespace ModbusCommunication
{
	public class MCModbusServiceMessageMeterAnswerConfigurationTransaction : MCModbusServiceMessageMeterLoader
	{
		public uint Status
		{
            get { return (uint)GetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, 1); }
            // Masking with 0xFF keeps only the low byte, e.g. 0x1A3 is stored as 0xA3.
            set { SetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, (int)value & 0xFF, 1); }
        }

        public ushort Checksum
        {
            // Starts one byte past Status, so the status byte and the checksum bytes never
            // overlap.
            get { return (ushort)GetLittleEndienData(m_MessageData, 1 + MODBUS_DATA_INDEX, 2); }
            set { SetLittleEndienData(m_MessageData, 1 + MODBUS_DATA_INDEX, value & 0xFFFF, 2); }
        }


        public MCModbusServiceMessageMeterAnswerConfigurationTransaction(IECCollector ErrorCollector) : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionResponse;
			SubCommandID = T_ModbusSubCommandID.AnswerCentralUnitConfigurationTransaction;
        }
    }
}
