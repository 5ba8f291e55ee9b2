/*
 * Request asking whether the central unit software is valid. The validation type byte and the
 * four-byte validation value are filled in at construction, so the message is complete once built.
 */
using ErrorCollector;

namespace ModbusCommunication
{
    public class MCModbusServiceMessageMeterIsSoftwareValid : MCModbusServiceMessageMeterLoader
	{
        public MCModbusServiceMessageMeterIsSoftwareValid(T_ValidationType type, int ValidationValue, IECCollector ErrorCollector)
            : base(ErrorCollector)
		{
			CommandID = T_ModbusCommandID.FunctionRequest;
			SubCommandID = T_ModbusSubCommandID.IsCentralUnitSoftwareValid;

            ValidationType = type;
            this.ValidationValue = ValidationValue;
        }
    }
}
