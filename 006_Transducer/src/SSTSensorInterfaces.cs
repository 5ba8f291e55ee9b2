using System;
using System.Windows.Forms;
using System.Collections.Generic;

using BasicControls;
using BasicData;
using ErrorCollector;
using ModbusCommunication;

namespace Transducer
{
    #region Interfaces
    /// <summary>
    /// Configuration of one single sensor
    /// </summary>
    public interface ISSTSensorConfiguration
    {
        /// <summary>
        /// ID of this sensor, this is the ID you have to use for a modbus message
        /// </summary>
        int SensorID
        {
            get;
        }

        Boolean Development
        {
            get;
        }

        /// <summary>
        /// Count of measurements this sensors has
        /// </summary>
        int CurrentSensorCount
        {
            get;
        }

        /// <summary>
        /// Get the phase configuration for one measurement of this sensor.
        /// </summary>
        VoltagePhase GetPhaseConfiguration(int CurrentSensorIndex);

        /// <summary>
        /// Set the phase configuration for one measurement of this sensor.
        /// </summary>
        void SetPhaseConfiguration(int CurrentSensorIndex, VoltagePhase NewPhase);

        /// <summary>
        /// Uses the measured current, power and power-factor to calculate the phase used by
        /// this measurement
        /// </summary>
        VoltagePhase DetectVoltagePhase(int CurrentSensorIndex, VoltagePhase DefaultPhase);
    }

    /// <summary>
    /// Configuration of the sensors
    /// </summary>
    public interface ISSTSensorList
    {
        void AddSensor(SSTConfigurationSensor NewSensor);
        void ClearConfigurationSensors();
        /// <summary>
        /// Returns the matches through out parameters; typeOfList says which list the sensor was
        /// found in, and SetSensorMode takes the same value.
        /// </summary>
        void SensorExists(int serialNumber, out int sensorID, out int typeOfList);
        void SetSensorMode(int serialNumber, MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode mode, int typeOfList);

        /// <summary>
        /// Get a single sensor.
        /// </summary>
        ISSTSensorConfiguration GetSensor(Int32 SensorID);

        /// <summary>
        /// List all sensors.
        /// </summary>
        ISSTSensorConfiguration[] GetSensorList();
    }

    #endregion

    #region Enums

    /// <summary>
    /// Undefined is 0, so a default or unset value reads as no phase and L1 to L3 follow as 1 to 3.
    /// </summary>
    public enum VoltagePhase : int
    {
        [TextID((Int32)TID.Phase_Undefined)]            Undefined = 0,
        [TextID((Int32)TID.Phase_L1)]           L1,
        [TextID((Int32)TID.Phase_L2)]           L2,
        [TextID((Int32)TID.Phase_L3)]           L3
    }
    #endregion
}
