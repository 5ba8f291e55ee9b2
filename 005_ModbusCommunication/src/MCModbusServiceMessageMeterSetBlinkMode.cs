/*
 * Request that sets a central unit's blink mode. It writes the serial number into bytes 13 to 16
 * and the chosen T_BlinkMode into byte 17.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterSetBlinkMode : MCModbusServiceMessage
    {
        /// <summary>
        /// Each value fits in the single blink mode byte; values outside 1 to 6 still pass the cast
        /// but have no name.
        /// </summary>
        public enum T_BlinkMode
        {
            BlinkMode_Standard = 1,
            BlinkMode_Increasing = 2,
            BlinkMode_Identification = 3,
            BlinkMode_Off = 4,
            BlinkMode_On = 5,
            /// <summary>
            /// Ends the display and makes the central unit keep the changed configuration.
            /// </summary>
            ShowActiveAndStoreChanges = 6
        };

        /// <summary>
        /// The same positions as in the blink mode answer message, so request and answer keep the
        /// serial number and the mode at identical bytes.
        /// </summary>
        private const int MODBUS_SENSOR_BLINK_MODE_INDEX = 17;
        private const int MODBUS_CENTRAL_UNIT_SERIAL_NUMBER_INDEX = 13;

        public int SerialNumber
        {
            get { return GetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_NUMBER_INDEX, 4); }
            set { SetLittleEndienData(m_MessageData, MODBUS_CENTRAL_UNIT_SERIAL_NUMBER_INDEX, value, 4); }
        }

        // BlinkMode
        public T_BlinkMode BlinkMode
        {
            get { return (T_BlinkMode)GetLittleEndienData(m_MessageData, MODBUS_SENSOR_BLINK_MODE_INDEX, 1); }
            // The enum is converted to its integer value and stored as one byte.
            set { SetLittleEndienData(m_MessageData, MODBUS_SENSOR_BLINK_MODE_INDEX, (int)value, 1); }
        }
        /// <summary>
        /// No ServiceMessageLength is set here, unlike the answer class, so whatever length the
        /// base sets stays in effect.
        /// </summary>
        public MCModbusServiceMessageMeterSetBlinkMode(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.SetBlinkMode;
        }
    }
}
