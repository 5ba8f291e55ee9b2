using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterResetEnergyCounter : MCModbusServiceMessageMeterReset
    {
        /// <summary>
        /// Uses the payload bytes 10 and 11 for the register selection and the device.
        /// </summary>
        public byte AllRegisters
        {
            get { return (byte)GetLittleEndienData(m_MessageData, 0 + 10, 1); }
            set { SetLittleEndienData(m_MessageData, 0 + 10, value, 1); }
        }

        /// <summary>
        /// The device id goes in the byte after AllRegisters, at byte 11.
        /// </summary>
        public byte DeviceID
        {
            get { return (byte)GetLittleEndienData(m_MessageData, 1 + 10, 1); }
            set { SetLittleEndienData(m_MessageData, 1 + 10, value, 1); }
        }

        public MCModbusServiceMessageMeterResetEnergyCounter(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionRequest;
            SubCommandID = T_ModbusSubCommandID.ResetEnergyCounter;
        }
    }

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
