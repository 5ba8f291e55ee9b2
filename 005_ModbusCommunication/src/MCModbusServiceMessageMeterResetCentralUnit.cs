/*
 * Request that resets the central unit; it carries no data and only sets its command and
 * sub-command.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterResetCentralUnit : MCModbusServiceMessageMeterReset
	{
        public MCModbusServiceMessageMeterResetCentralUnit(IECCollector ErrorCollector)
            : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionRequest;
			SubCommandID = T_ModbusSubCommandID.ResetCentralUnit;
        }
    }
}
