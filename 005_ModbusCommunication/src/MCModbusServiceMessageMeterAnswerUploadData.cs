/*
 * Answer to one upload data block; it adds no fields and only sets the response command and
 * sub-command.
 */
using ErrorCollector;

namespace ModbusCommunication
{
	public class MCModbusServiceMessageMeterAnswerUploadData : MCModbusServiceMessageMeterLoader
	{
        public MCModbusServiceMessageMeterAnswerUploadData(IECCollector ErrorCollector)
            : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionResponse;
			SubCommandID = T_ModbusSubCommandID.AnswerCentralUnitUploadData;
        }
    }
}
