/*
 * Request that switches the meter's operation mode; the mode is written through the inherited
 * OperationMode property.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterSetOperationMode : MCModbusServiceMessageMeterLoader
	{
        public MCModbusServiceMessageMeterSetOperationMode(IECCollector ErrorCollector) : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionRequest;
			SubCommandID = T_ModbusSubCommandID.SetMeterOperationMode;
		}
    }
}
