/*
 * Request that starts a software upload over an address range, written as a four-byte start
 * address and a four-byte end address at the beginning of the data area.
 */
using ErrorCollector;

namespace ModbusCommunication
{
	public class MCModbusServiceMessageMeterStartSoftwareUpload : MCModbusServiceMessageMeterLoader
	{
        public uint Startaddress
        {
            get { return (uint)GetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, 4); }
            set { SetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, (int)value, 4); }
        }

        public uint Endaddress
        {
            // Follows Startaddress directly, so the two addresses fill eight consecutive data
            // bytes.
            get { return (uint)GetLittleEndienData(m_MessageData, 4 + MODBUS_DATA_INDEX, 4); }
            set { SetLittleEndienData(m_MessageData, 4 + MODBUS_DATA_INDEX, (int)value, 4); }
        }

        public MCModbusServiceMessageMeterStartSoftwareUpload(IECCollector ErrorCollector)
            : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionRequest;
			SubCommandID = T_ModbusSubCommandID.StartCentralUnitSoftwareUpload;
		}
    }
}
