/*
 * Response carrying a sensor's operation mode: the constructor sets FunctionResponse with
 * sub-command SensorOperationMode. The mode is one byte at index 10 and the sensor id one byte at
 * index 17, both inside the default eight-byte payload.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageAnswerSensorOperationMode : MCModbusServiceMessage
    {
         private const int MODBUS_SENSORID_INDEX = 17;
        public int SensorID
        {
            get { return (GetLittleEndienData(m_MessageData, MODBUS_SENSORID_INDEX, 1)); }
            set { SetLittleEndienData(m_MessageData, MODBUS_SENSORID_INDEX, value, 1); }
        }
 
     
        const int MODBUS_OPERATION_MODE_INDEX = 10;

        public enum T_SensorMode
        {
            Error = -1,
            UnsynchronizedMode = 0,
            SynchronizedMode = 1,
            LoaderMode = 2,
            Undefined = 3,
            UnableToSynchronize = 4,
            NotResponding=5,
            SensorMode_AdjustmentMode = 6,
     
       };

        public T_SensorMode SensorMode
        {
            get { return (T_SensorMode)(GetLittleEndienData(m_MessageData, MODBUS_OPERATION_MODE_INDEX, 1)); }
            // Only the low byte is stored, so Error (-1) is written as 0xFF and reads back as 255
            // rather than as Error.
            set { SetLittleEndienData(m_MessageData, MODBUS_OPERATION_MODE_INDEX, ((int)value) & 0xff, 1); }
        }

        public MCModbusServiceMessageAnswerSensorOperationMode(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.SensorOperationMode;
        }
    }
}
