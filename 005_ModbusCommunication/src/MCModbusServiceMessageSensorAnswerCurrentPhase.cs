/*
 * Response carrying a sensor phase value: FunctionResponse with sub-command VoltagePhase (0x0D),
 * the value read through the inherited byte at index 15.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageSensorAnswerCurrentPhase : MCModbusServiceMessageSensorAdjustment
    {
        public MCModbusServiceMessageSensorAnswerCurrentPhase(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.VoltagePhase;
        }
    }
}
