/*
 * Request for a sensor phase value: FunctionRequest with sub-command GetVoltagePhase (0x0C), with
 * sensor id and index set through the inherited accessors.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageSensorGetCurrentPhase : MCModbusServiceMessageSensorAdjustment
    {
        public MCModbusServiceMessageSensorGetCurrentPhase(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.GetVoltagePhase;
        }
    }
}
