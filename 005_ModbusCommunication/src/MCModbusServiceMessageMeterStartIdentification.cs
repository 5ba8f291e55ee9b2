/*
 * Request telling the meter to start identification: FunctionRequest with sub-command
 * StartIdentification and the default eight-byte payload.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterStartIdentification : MCModbusServiceMessage
    {
        public MCModbusServiceMessageMeterStartIdentification(IECCollector ErrorCollector) : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.StartIdentification;
        }
    }
}
