/*
 * Request asking the central unit to switch its application type; it carries no data of its own.
 */
using ErrorCollector;

namespace ModbusCommunication
{
	public class MCModbusServiceMessageMeterSwitchApplicationType : MCModbusServiceMessageMeterLoader
	{
        public MCModbusServiceMessageMeterSwitchApplicationType(IECCollector ErrorCollector) : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionRequest;
			SubCommandID = T_ModbusSubCommandID.SwitchApplicationType;
		}
    }
}
