using ErrorCollector;

namespace ModbusCommunication
{
	public class MCModbusServiceMessageMeterStartSoftwareUpload : MCModbusServiceMessageMeterLoader
	{
        /// <summary>
        /// Start and end address are consecutive 4-byte little-endian values at bytes 10 to 13 and
        /// 14 to 17.
        /// </summary>
        public uint Startaddress
        {
            get { return (uint)GetLittleEndienData(m_MessageData, 0 + 10, 4); }
            // The cast to int keeps the bit pattern, so an address above 0x7FFFFFFF is still
            // written as four bytes.
            set { SetLittleEndienData(m_MessageData, 0 + 10, (int)value, 4); }
        }

        public uint Endaddress
        {
            get { return (uint)GetLittleEndienData(m_MessageData, 4 + 10, 4); }
            set { SetLittleEndienData(m_MessageData, 4 + 10, (int)value, 4); }
        }

        public MCModbusServiceMessageMeterStartSoftwareUpload(IECCollector ErrorCollector)
            : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionRequest;
			SubCommandID = T_ModbusSubCommandID.StartCentralUnitSoftwareUpload;
		}
    }
}
