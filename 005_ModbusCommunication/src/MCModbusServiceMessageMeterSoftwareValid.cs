/*
 * Request that marks the central unit software as valid; it only sets its command and sub-command.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterSoftwareValid : MCModbusServiceMessageMeterLoader
    {
        public MCModbusServiceMessageMeterSoftwareValid(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.CentralUnitSoftwareValid;
        }
    }
}
