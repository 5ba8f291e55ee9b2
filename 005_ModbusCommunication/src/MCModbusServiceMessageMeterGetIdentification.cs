/*
 * Request asking the meter for identification data: FunctionRequest with sub-command
 * GetIdentification and the default eight-byte payload.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterGetIdentification : MCModbusServiceMessage
    {
        public MCModbusServiceMessageMeterGetIdentification(IECCollector ErrorCollector) : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.GetIdentification;
        }
    }
}
