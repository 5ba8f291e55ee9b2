/*
 * Reads the reply to a register read: index 8 holds the byte count, and register values follow
 * big-endian from index 9. IsMessageComplete first waits for the byte count to arrive, and only
 * then computes the full length, because GetModbusMessageLength depends on that byte.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusMessageReadRegisterAnswer : MCModbusMessage
    {
        // Standard
        const int MODBUS_READREGISTER_LENGTH = 8;
        const int MODBUS_READREGISTER_DATA = 9;

        /// <summary>
        /// Byte count of the register data that follows. The guard logs an error for other function
        /// codes but still reads or writes index 8.
        /// </summary>
        public int RegisterMessageLength
        {
            get
            {
                if (CommandID != T_ModbusCommandID.ReadRegister)
                    m_ErrorCollector.AddError(new ECTextEntry("Error setting wrong values on modbus command"));
                return m_MessageData[MODBUS_READREGISTER_LENGTH];
            }
            set
            {
                if (CommandID != T_ModbusCommandID.ReadRegister)
                    m_ErrorCollector.AddError(new ECTextEntry("Error setting wrong values on modbus command"));
                m_MessageData[MODBUS_READREGISTER_LENGTH] = (byte)((value >> 0) & 0xFF);
            }
        }

        /// <summary>
        /// Joins the first two registers, with the first as the high word. Example: data 00 01 00
        /// 02 gives 0x00010002 = 65538; a first register of 0x8000 or more yields a negative
        /// result.
        /// </summary>
        public int DoubleRegister
        {
            get
            {
                int ValueHigh = MeasureValue(0);
                int ValueLow = MeasureValue(2);
                return (ValueHigh << 16) + ValueLow;
            }

        }

        public MCModbusMessageReadRegisterAnswer(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.ReadRegister;
        }

        /// <summary>
        /// Idx is a byte offset into the data, not a register number: MeasureValue(2) reads the
        /// second register from indices 11–12.
        /// </summary>
        public int MeasureValue(int Idx)
        {
            return m_MessageData[MODBUS_READREGISTER_DATA + Idx] << 8 | m_MessageData[MODBUS_READREGISTER_DATA + Idx + 1];
        }

        /// <summary>
        /// Example over TCP with a byte count of 4: the first check needs 3 + 6 = 9 bytes, so that
        /// index 8 is present; the second needs 3 + 4 + 6 = 13.
        /// </summary>
        public override bool IsMessageComplete(int LoadedData, bool ModbusOverSerialLine)
        {
            // just header, no real payload
            int MessageLenth = 3;
            if (ModbusOverSerialLine == true)
            {
                // Serial Start Position
                MessageLenth += SERIAL_START_INDEX;


                // Footer
                MessageLenth += SERIAL_FOOTERLENGTH;
            }
            else
            {
                MessageLenth += TCP_HEADERLENGTH;
            }

            if (LoadedData < MessageLenth)
                return false;

            // all received ?
            MessageLenth = GetModbusMessageLength();
            if (ModbusOverSerialLine == true)
            {
                // Serial Start Position
                MessageLenth += SERIAL_START_INDEX;


                // Footer
                MessageLenth += SERIAL_FOOTERLENGTH;
            }
            else
            {
                MessageLenth += TCP_HEADERLENGTH;
            }

            if (LoadedData < MessageLenth)
                return false;

            return true;
        }

        /// <summary>
        /// Address, function code and byte count plus the data bytes. Any other function code, such
        /// as the error reply, gives a fixed 4.
        /// </summary>
        public override int GetModbusMessageLength()
        {
            if (CommandID == T_ModbusCommandID.ReadRegister)
                return 3 + RegisterMessageLength;
            return 4;
        }
    }
}
