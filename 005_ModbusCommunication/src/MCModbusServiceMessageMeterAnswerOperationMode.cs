/*
 * Answer to an operation mode query; the mode is read through the OperationMode property of the
 * loader base.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterAnswerOperationMode : MCModbusServiceMessageMeterLoader
	{
        public MCModbusServiceMessageMeterAnswerOperationMode(IECCollector ErrorCollector) : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionResponse;
			SubCommandID = T_ModbusSubCommandID.MeterOperationMode;
		}
    }
}
