/*
 * Request for a download chunk. It writes the wanted address offset into the first data byte, the
 * same position from which the answer message reads its AddressOffset.
 */
using ErrorCollector;

namespace ModbusCommunication
{
	public class MCModbusServiceMessageMeterGetDownloadData : MCModbusServiceMessageMeterLoader
	{
        public byte AddressOffset
        {
            get { return (byte)GetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, 1); }
            set { SetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, value, 1); }
        }

        public MCModbusServiceMessageMeterGetDownloadData(IECCollector ErrorCollector)
            : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionRequest;
			SubCommandID = T_ModbusSubCommandID.GetCentralUnitDownloadData;
        }
    }
}
