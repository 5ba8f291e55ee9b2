/*
 * Response message that reads back a central unit's serial number and blink mode from fixed byte
 * positions of the shared message buffer. It is tagged as a function response with the blink mode
 * sub-command.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterAnswerBlinkMode : MCModbusServiceMessage
    {
        private const int MODBUS_SENSOR_BLINK_MODE_INDEX = 17;
        private const int MODBUS_CENTRAL_UNIT_SERIAL_NUMBER_INDEX = 13;

        public int SerialNumber
        {
            // Four bytes at indices 13 to 16; the blink mode byte at index 17 directly follows, so
            // the two fields never overlap.
            get { return GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_NUMBER_INDEX, 4); }
            set { SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_NUMBER_INDEX, value, 4); }
        }

        public int BlinkMode
        {
            get { return GetLittleEndienData(m_MessageData, MODBUS_SENSOR_BLINK_MODE_INDEX, 1); }
            set { SetLittleEndienData(m_MessageData, MODBUS_SENSOR_BLINK_MODE_INDEX, value, 1); }
        }
        public MCModbusServiceMessageMeterAnswerBlinkMode(IECCollector ErrorCollector) : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.BlinkMode;
            // Five bytes: the one blink mode byte plus the four serial number bytes.
            ServiceMessageLength = 1 + 4;
        }
    }
}
