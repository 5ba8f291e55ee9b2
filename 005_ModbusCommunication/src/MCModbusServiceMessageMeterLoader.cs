/*
 * Shared base for loader requests and answers. Each property here is a view onto bytes of the
 * inherited message buffer, read and written through GetLittleEndienData and SetLittleEndienData,
 * so setting one property can change what another returns. Subclasses fix CommandID and
 * SubCommandID and may add fields of their own after the data index.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    /// <summary>
    /// Base class for all loader messages
    /// </summary>
    public abstract class MCModbusServiceMessageMeterLoader : MCModbusServiceMessage
    {
        // Enums
        public enum T_OperationMode
        {
            OperationModeMeasuring = 0x00,
            OperationModeUpdate    = 0x01,
        }

        public enum T_SyncState
        {
            UnsynchronousSensors   = 0x00,
            AllSensorsSynchronized = 0x01,
        }


        // Properties
        /// <summary>
        /// SequenceID, OperationMode and the validation type all share byte 10, so one message can
        /// carry only one of them.
        /// </summary>
        public uint SequenceID
        {
            get { return (uint)GetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, 1); }
            // Only the low byte is kept: 300 is stored as 44 (300 & 0xFF).
            set { SetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, (int)value & 0xFF, 1); }
        }

        public T_OperationMode OperationMode
        {
            // The raw byte is cast straight to the enum, so any value other than 0 or 1 comes back
            // as an unnamed T_OperationMode.
            get { return (T_OperationMode)GetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, 1); }
            set { SetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, (int)value, 1); }
        }

        public T_SyncState SyncState
        {
            // Four bytes past the data index, so SyncState does not collide with the first data
            // byte.
            get { return (T_SyncState)GetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX +4, 1); }
            set { SetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX +4, (int)value, 1); }
        }

        public enum T_ValidationType
        {
            CheckSum    = 0x1,
            SoftwareKey = 0x02,
        }

        /// <summary>
        /// These are absolute buffer indices, not offsets from MODBUS_DATA_INDEX; ValidationValue
        /// spans bytes 11 to 14, right after the type byte.
        /// </summary>
        private const int MODBUS_VALIDATION_TYPE  = 10;
        private const int MODBUS_VALIDATION_VALUE = 11;

        public T_ValidationType ValidationType
        {
            get { return (T_ValidationType)GetLittleEndienData(m_MessageData, MODBUS_VALIDATION_TYPE, 1); }
            set { SetLittleEndienData(m_MessageData, MODBUS_VALIDATION_TYPE, (int)value, 1); }
        }

        public int ValidationValue
        {
            // Four bytes wide, so a full int round-trips through this field.
            get { return GetLittleEndienData(m_MessageData, MODBUS_VALIDATION_VALUE, 4); }
            set { SetLittleEndienData(m_MessageData, MODBUS_VALIDATION_VALUE, value, 4); }
        }


        public MCModbusServiceMessageMeterLoader(IECCollector ErrorCollector) : base(ErrorCollector)
        {
        }
    }
}
