/*
 * Flash protection messages share one status byte at the start of the data area. The abstract base
 * exposes this byte as a char, and the concrete answer class only fixes its command and
 * sub-command.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    /// <summary>
	/// Base class for all meter flash protection messages
	/// </summary>
    public abstract class MCModbusServiceMessageMeterFlashProtection : MCModbusServiceMessage
    {
        /// <summary>
        /// An offset of zero places the status byte exactly at MODBUS_DATA_INDEX.
        /// </summary>
        private const int FLASH_PROTECTION_STATUS_OFFSET = 0;

        // Properties
        public char FlashProtectionStatus
        {
            get { return (char)GetLittleEndienData(m_MessageData, FLASH_PROTECTION_STATUS_OFFSET + MODBUS_DATA_INDEX, 1); }
            // The char is passed as its numeric code and written as a single byte.
            set { SetLittleEndienData(m_MessageData, FLASH_PROTECTION_STATUS_OFFSET + MODBUS_DATA_INDEX, value, 1); }
        }

        /// <summary>
        /// Adds nothing to base construction; subclasses set CommandID and SubCommandID.
        /// </summary>
        public MCModbusServiceMessageMeterFlashProtection(IECCollector ErrorCollector) : base(ErrorCollector)
        {
        }
    }

    /// <summary>
    /// Answer to setting flash protection; the status is read through the inherited
    /// FlashProtectionStatus.
    /// </summary>
    public class MCModbusServiceMessageMeterSetFlashProtectionAnswer : MCModbusServiceMessageMeterFlashProtection
    {
        public MCModbusServiceMessageMeterSetFlashProtectionAnswer(IECCollector ErrorCollector)
            : base(ErrorCollector)
        {
            CommandID = T_ModbusCommandID.FunctionResponse;
            SubCommandID = T_ModbusSubCommandID.SetMeterFlashProtectionAnswer;
        }
    }
}
