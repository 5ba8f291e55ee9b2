/*
 * Answer to the start of a software upload, holding a single status byte at the loader data index.
 */
using ErrorCollector;

namespace ModbusCommunication
{
	public class MCModbusServiceMessageMeterAnswerSoftwareUpload : MCModbusServiceMessageMeterLoader
	{
		public uint Status
		{
            get { return (uint)GetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, 1); }
            // Only the low byte is stored, e.g. 0x105 becomes 0x05.
            set { SetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, (int)value & 0xFF, 1); }
        }

        public MCModbusServiceMessageMeterAnswerSoftwareUpload(IECCollector ErrorCollector)
            : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionResponse;
			SubCommandID = T_ModbusSubCommandID.AnswerCentralUnitSoftwareUpload;
		}
    }
}
