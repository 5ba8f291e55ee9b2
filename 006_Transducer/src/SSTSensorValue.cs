/*
 * Lists the register quantities a system measures: four per central unit from GetDeviceValues and
 * six per sensor channel from GetChannelValues.
 */
namespace Transducer
{
	/// <summary>
	/// The values a system measures: per central unit and per channel of a sensor.
	/// </summary>
	public static class SSTSensorValue
	{
		public static SSTConfigurationRegister.T_Quantity[] GetDeviceValues()
		{
			// Each call returns a new array, so a caller may change its copy without affecting
			// what later calls get.
			return new SSTConfigurationRegister.T_Quantity[]
			{
				SSTConfigurationRegister.T_Quantity.Frequency,
				SSTConfigurationRegister.T_Quantity.VoltageL1,
				SSTConfigurationRegister.T_Quantity.VoltageL2,
				SSTConfigurationRegister.T_Quantity.VoltageL3
			};
		}

		public static SSTConfigurationRegister.T_Quantity[] GetChannelValues()
		{
			return new SSTConfigurationRegister.T_Quantity[]
			{
				SSTConfigurationRegister.T_Quantity.Current,
				SSTConfigurationRegister.T_Quantity.ActivePower,
				SSTConfigurationRegister.T_Quantity.ApparentPower,
				SSTConfigurationRegister.T_Quantity.IdlePower,
				SSTConfigurationRegister.T_Quantity.CosPhi,
				SSTConfigurationRegister.T_Quantity.ActiveEnergy
			};
		}
	}
}
