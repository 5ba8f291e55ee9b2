/*
 * Request that drives a configuration transaction. FunctionType in the first data byte selects
 * checksum, clear, start or download, and ConfigurationPage in the next byte names the page it
 * applies to.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterStartConfigurationTransaction : MCModbusServiceMessageMeterLoader
	{
        public enum T_ConfigurationDownloadFunctionType
        {
            Checksum = 0x1,
            Clear    = 0x2,
            Start    = 0x3,
            Download = 0x4
        }
        public T_ConfigurationDownloadFunctionType FunctionType
        {
            // The raw byte is cast directly, so values outside 1 to 4 come back as unnamed enum
            // values.
            get { return (T_ConfigurationDownloadFunctionType)GetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, 1); }
            set { SetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, (int)value, 1); }
        }

        public uint ConfigurationPage
        {
            // The byte after FunctionType; only its low byte is kept, e.g. 257 becomes 1.
            get { return (uint)GetLittleEndienData(m_MessageData, 1 + MODBUS_DATA_INDEX, 1); }
            set { SetLittleEndienData(m_MessageData, 1 + MODBUS_DATA_INDEX, (int)value & 0xFF, 1); }
        }


        public MCModbusServiceMessageMeterStartConfigurationTransaction(IECCollector ErrorCollector) : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionRequest;
			SubCommandID = T_ModbusSubCommandID.StartCentralUnitConfigurationTransaction;
        }

    }
}
