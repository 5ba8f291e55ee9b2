/*
 * Shared payload accessors for sensor calibration, polarity and phase messages; concrete
 * subclasses only set the function code and sub-command. The fields overlap: value and limit are
 * the same four little-endian bytes at indices 11–14, and calibration type, polarity and phase are
 * the same byte at index 15. Writing one therefore overwrites the others, so a message carries
 * only one field of each group. Index 16 holds the current index and index 17 the sensor id, the
 * last byte of the default payload.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public abstract class MCModbusServiceMessageSensorAdjustment : MCModbusServiceMessage
    {
        private const int MODBUS_SENSOR_CURRENT_INDEX = 16;
        private const int MODBUS_SENSOR_CALIBRATION_TYPE = 15;
        private const int MODBUS_SENSOR_CALIBRATION_VALUE = 11;
        private const int MODBUS_SENSOR_CALIBRATION_LIMIT = 11;
        private const int MODBUS_SENSOR_CURRENT_POLARITY = 15;
        private const int MODBUS_SENSOR_CURRENT_PHASE = 15;

        private const int MODBUS_SENSOR_ID = 17;
        //  I would guess this would be the slave address but uses in seriell communication the slave addr at index 6
        // internaly we use m_MessageData[MODBUS_SENSOR_ID] as SensorID and not as address

        public int CurrentSensorID
        {
            // Raw byte; the setter keeps only the low 8 bits, so 300 is stored as 44.
            get { return (m_MessageData[MODBUS_SENSOR_ID]); }
            set { m_MessageData[MODBUS_SENSOR_ID] = (byte)value; }
        }

        public int CurrentIdx
        {
            get { return (m_MessageData[MODBUS_SENSOR_CURRENT_INDEX]); }
            set { m_MessageData[MODBUS_SENSOR_CURRENT_INDEX] = (byte)value; }
        }

        /// <summary>
        /// Values stored at index 15; a byte outside 1–12 reads back as an unnamed enum value.
        /// </summary>
        public enum T_SensorCalibrationType
        {
            CurrentGain1 = 0x01,
            CurrentGain2 = 0x02,
            CurrentOffset = 0x03,
            PowerGain1 = 0x04,
            PowerGain2 = 0x05,
            CalibrationLimit = 0x06,
            PhaseAngle1 = 0x07,
            PhaseAngle2 = 0x08,
            PhaseAngle3 = 0x09,
            PhaseAngleCurrent1 = 0x0A,
            PhaseAngleCurrent2 = 0x0B,
            PhaseAngleCurrent3 = 0x0C
        };

        public T_SensorCalibrationType CalibrationType
        {
            get { return (T_SensorCalibrationType)(GetLittleEndienData(m_MessageData, MODBUS_SENSOR_CALIBRATION_TYPE, 1)); }
            set { SetLittleEndienData(m_MessageData, MODBUS_SENSOR_CALIBRATION_TYPE, (int)value, 1); }
        }

        /// <summary>
        /// Shares indices 11–14 with CalibrationLimit. Negative ints survive a round trip, because
        /// all four bytes are written and read back.
        /// </summary>
        public int CalibrationValue
        {
            get { return (GetLittleEndienData(m_MessageData, MODBUS_SENSOR_CALIBRATION_VALUE, 4)); }
            set { SetLittleEndienData(m_MessageData, MODBUS_SENSOR_CALIBRATION_VALUE, value, 4); }
        }

        public int CalibrationLimit
        {
            get { return (GetLittleEndienData(m_MessageData, MODBUS_SENSOR_CALIBRATION_LIMIT, 4)); }
            set { SetLittleEndienData(m_MessageData, MODBUS_SENSOR_CALIBRATION_LIMIT, value, 4); }
        }

        /// <summary>
        /// Shares index 15 with CalibrationType and CurrentPhase.
        /// </summary>
        public int CurrentPolarity
        {
            get { return (GetLittleEndienData(m_MessageData, MODBUS_SENSOR_CURRENT_POLARITY, 1)); }
            set { SetLittleEndienData(m_MessageData, MODBUS_SENSOR_CURRENT_POLARITY, value, 1); }
        }

        public int CurrentPhase
        {
            get { return (GetLittleEndienData(m_MessageData, MODBUS_SENSOR_CURRENT_PHASE, 1)); }
            set { SetLittleEndienData(m_MessageData, MODBUS_SENSOR_CURRENT_PHASE, value, 1); }
        }



        public MCModbusServiceMessageSensorAdjustment(IECCollector ErrorCollector) : base(ErrorCollector)
        {
        }
    }
}
