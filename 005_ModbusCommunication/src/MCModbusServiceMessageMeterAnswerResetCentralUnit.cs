/*
 * Answer to a central unit reset; it carries no fields of its own beyond the response command and
 * sub-command.
 */
using ErrorCollector;

namespace ModbusCommunication
{
	public class MCModbusServiceMessageMeterAnswerResetCentralUnit : MCModbusServiceMessageMeterReset
	{
        public MCModbusServiceMessageMeterAnswerResetCentralUnit(IECCollector ErrorCollector)
            : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionResponse;
			SubCommandID = T_ModbusSubCommandID.ResetCentralUnitAnswer;
		}
    }
}
