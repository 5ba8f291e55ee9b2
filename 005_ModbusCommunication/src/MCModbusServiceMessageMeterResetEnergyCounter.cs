/*
 * Request to reset energy counters, together with its answer class. The request carries two single
 * bytes: AllRegisters in the first data byte and DeviceID in the next one.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterResetEnergyCounter : MCModbusServiceMessageMeterReset
    {
        public byte AllRegisters
        {
            get { return (byte)GetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, 1); }
            set { SetLittleEndienData(m_MessageData, MODBUS_DATA_INDEX, value, 1); }
        }

        public byte DeviceID
        {
            get { return (byte)GetLittleEndienData(m_MessageData, 1 + MODBUS_DATA_INDEX, 1); }
            // Stored one byte after AllRegisters; the two bytes are written independently.
            set { SetLittleEndienData(m_MessageData, 1 + MODBUS_DATA_INDEX, value, 1); }
        }

        public MCModbusServiceMessageMeterResetEnergyCounter(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.ResetEnergyCounter;
        }
    }

    /// <summary>
    /// Built with the same CommandID as the request; only the sub-command tells the two apart.
    /// </summary>
    public class MCModbusServiceMessageMeterAnswerResetEnergyCounter : MCModbusServiceMessageMeterReset
    {
        public MCModbusServiceMessageMeterAnswerResetEnergyCounter(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.ResetEnergyCounterAnswer;
        }
    }
}
