/*
 * Builds a standard Modbus read-registers request: the constructor sets function code 0x03, and
 * the start address and register count are stored big-endian at indices 8–9 and 10–11.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusMessageReadRegister : MCModbusMessage
    {
        // Standard
        const int MODBUS_READREGISTER_START_HIGH = 8;
        /// <summary>
        /// Big-endian, as Modbus requires: the high byte sits at the lower index.
        /// </summary>
        const int MODBUS_READREGISTER_START_LOW = 9;
        const int MODBUS_READREGISTER_COUNT_HIGH = 10;
        const int MODBUS_READREGISTER_COUNT_LOW = 11;

        /// <summary>
        /// Both accessors log an error when the function code is not ReadRegister, but still carry
        /// out the access. Example: start 0x0102 writes 0x01 to index 8 and 0x02 to index 9; bits
        /// above 0xFFFF are dropped.
        /// </summary>
        public int RegisterStartAdress
        {
            get
            {
                if (CommandID != T_ModbusCommandID.ReadRegister)
                    m_ErrorCollector.AddError(new ECTextEntry("Error setting wrong values on modbus command"));
                return (m_MessageData[MODBUS_READREGISTER_START_HIGH] << 8 | m_MessageData[MODBUS_READREGISTER_START_LOW]);
            }

            set
            {
                if (CommandID != T_ModbusCommandID.ReadRegister)
                    m_ErrorCollector.AddError(new ECTextEntry("Error setting wrong values on modbus command"));
                m_MessageData[MODBUS_READREGISTER_START_HIGH] = (byte)((value >> 8) & 0xFF);
                m_MessageData[MODBUS_READREGISTER_START_LOW] = (byte)((value >> 0) & 0xFF);
            }
        }

        /// <summary>
        /// Same guard and big-endian layout as the start address, at indices 10–11.
        /// </summary>
        public int RegisterCount
        {
            get
            {
                if (CommandID != T_ModbusCommandID.ReadRegister)
                    m_ErrorCollector.AddError(new ECTextEntry("Error setting wrong values on modbus command"));
                return (m_MessageData[MODBUS_READREGISTER_COUNT_HIGH] << 8 | m_MessageData[MODBUS_READREGISTER_COUNT_LOW]);
            }
            
            set 
            {
                if (CommandID != T_ModbusCommandID.ReadRegister)
                    m_ErrorCollector.AddError(new ECTextEntry("Error setting wrong values on modbus command"));
                m_MessageData[MODBUS_READREGISTER_COUNT_HIGH] = (byte)((value >> 8) & 0xFF);
                m_MessageData[MODBUS_READREGISTER_COUNT_LOW] = (byte)((value >> 0) & 0xFF);
            }
        }

        public MCModbusMessageReadRegister(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.ReadRegister;
        }

        /// <summary>
        /// Six bytes counted from the address: address, function code, two start bytes and two
        /// count bytes. Any other function code gives 4.
        /// </summary>
        override public int GetModbusMessageLength()
        {
            if(CommandID == T_ModbusCommandID.ReadRegister)
                return 6;
            return 4;
        }
    }
}
