using ErrorCollector;

namespace ModbusCommunication
{
	/// <summary>
	/// Base class for all reset messages
	/// </summary>
    public abstract class MCModbusServiceMessageMeterReset : MCModbusServiceMessage
	{
        public MCModbusServiceMessageMeterReset(IECCollector ErrorCollector) : base(ErrorCollector)
		{
        }
    }
}
