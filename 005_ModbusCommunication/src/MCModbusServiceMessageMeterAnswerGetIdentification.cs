/*
 * Meter answer to an identification request: 4-byte little-endian sensor serial numbers from index
 * 10, followed by one flag byte at the end of the payload. Both members derive their positions
 * from ServiceMessageLength, so that byte must be loaded before either is used.
 */
using System;
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterAnswerGetIdentification : MCModbusServiceMessage
    {
        private const int MODBUS_SENSOR_SERIAL_NUMBERS_START_INDEX = 10;// MaxSensorNumbers * 4 Bytes + 1 SensorEnabled-Byte;

        public bool Active
        {
            get
            {
                // Reads the last payload byte at 9 + length (length 9 reads index 18). A length of
                // 0, or of 290 and above, skips the read and counts as active.
                int Count = ServiceMessageLength;
                if (Count > 0 && Count < MAXMESSAGELENGTH - 10)
                    Count += 9;
                else
                    Count = 0;

                if (Count > 0 && m_MessageData[Count] == 0)
                    return false;

                return true;
            }
            // Writes index 10, which the getter reads only at length 1, as set by the constructor
            // when there are no serial numbers.
            set
            {
                if (value == true)
                    m_MessageData[MODBUS_SENSOR_SERIAL_NUMBERS_START_INDEX] = 0x01;
                else
                    m_MessageData[MODBUS_SENSOR_SERIAL_NUMBERS_START_INDEX] = 0x00;     
            }
        }
        public MCModbusServiceMessageMeterAnswerGetIdentification(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            ServiceMessageLength = 1;
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.GetIdentificationAnswer;
        }

        /// <summary>
        /// Example: length 9 gives (9 - 1) / 4 = 2 numbers, from indices 10–13 and 14–17. Length 0
        /// gives 0 because integer division truncates, and more than 30 numbers return an empty
        /// array.
        /// </summary>
        public int[] GetSeriesNumbers()
        {
            int MessageLength = ServiceMessageLength;
            int Count = (MessageLength - 1) / 4;

            // Count darf auf gar keinen Fall grösser sein als die Länge des Arrays
            if (Count > MAXSENORSCOUNT)
            {
                Count = 0;
            }

            int[] Ret = new int[Count];

            for (int i = 0; i < Count; i++)
            {
                Ret[i] = GetLittleEndienData(m_MessageData, MODBUS_SENSOR_SERIAL_NUMBERS_START_INDEX + i* 4, 4);
            }

            return Ret;
        }
    }
}
