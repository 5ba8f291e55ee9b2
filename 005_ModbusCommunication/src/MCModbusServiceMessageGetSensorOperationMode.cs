/*
 * Request for one sensor's operation mode: FunctionRequest with sub-command
 * GetSensorOperationMode, and the sensor id at index 17, the last byte of the default eight-byte
 * payload.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageGetSensorOperationMode : MCModbusServiceMessage
    {
        private const int MODBUS_SENSORID_INDEX = 17;
        public int SensorID
        {
            get { return (GetLittleEndienData(m_MessageData, MODBUS_SENSORID_INDEX, 1)); }
            set { SetLittleEndienData(m_MessageData, MODBUS_SENSORID_INDEX, value, 1); }
        }

        public MCModbusServiceMessageGetSensorOperationMode(IECCollector ErrorCollector) : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.GetSensorOperationMode;
        }
    }
}
