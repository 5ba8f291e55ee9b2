/*
 * Meter acknowledgement of start-identification: FunctionResponse with sub-command
 * StartIdentificationAnswer and an empty payload, so its length from the address byte is 4.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterAnswerStartIdentification : MCModbusServiceMessage
    {
        public MCModbusServiceMessageMeterAnswerStartIdentification(IECCollector ErrorCollector) : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.StartIdentificationAnswer;
            ServiceMessageLength = 0;
        }
    }
}
