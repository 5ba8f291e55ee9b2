/*
 * Answer to a hardware provider query; it inherits the identification fields and only sets the
 * response command and sub-command.
 */
using ErrorCollector;

namespace ModbusCommunication
{
	public class MCModbusServiceMessageMeterAnswerHardwareProvider : MCModbusServiceMessageMeterIdentification
	{
		public MCModbusServiceMessageMeterAnswerHardwareProvider(IECCollector ErrorCollector) : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionResponse;
			SubCommandID = T_ModbusSubCommandID.CentralUnitHardwareProvider;
		}
    }
}
