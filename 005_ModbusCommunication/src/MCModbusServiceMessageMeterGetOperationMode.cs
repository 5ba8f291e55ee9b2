/*
 * Request for the meter's current operation mode; it sends no data of its own.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterGetOperationMode : MCModbusServiceMessageMeterLoader
	{
        public MCModbusServiceMessageMeterGetOperationMode(IECCollector ErrorCollector) : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionRequest;
			SubCommandID = T_ModbusSubCommandID.GetMeterOperationMode;
		}
    }
}
