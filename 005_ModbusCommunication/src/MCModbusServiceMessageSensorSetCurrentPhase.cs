/*
 * Request setting a sensor phase value: FunctionRequest with sub-command SetVoltagePhase (0x0B),
 * with the phase written to index 15 through CurrentPhase.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageSensorSetCurrentPhase : MCModbusServiceMessageSensorAdjustment
    {
        public MCModbusServiceMessageSensorSetCurrentPhase(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.SetVoltagePhase;
        }
    }
}
