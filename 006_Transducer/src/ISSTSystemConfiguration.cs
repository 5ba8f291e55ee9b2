/*
 * Declares the read-only view of the server's own settings (Modbus ID, IP address, COM port and
 * sensor link kind), and the enum that picks whether the sensor is reached over Modbus or TCP.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;

using ErrorCollector;
using ModbusCommunication;
using BasicData;
using BasicControls;
using BasicInterfaces;

namespace Transducer
{
    #region Interface

    /// <summary>
    /// Configuration of the Server itself
    /// </summary>
    public interface ISSTSystemConfiguration
    {
        Int32 ModbusID
        {
            get;
        }

        String IPAdresse
        {
            get;
        }

        String COMPort
        {
            get;
        }

        T_SensorConnection SensorConnection
        {
            get;
        }
    }

    #endregion

    #region Enums
    /// <summary>
    /// Connection type with the sensor
    /// </summary>
    public enum T_SensorConnection
    {
        /// <summary>
        /// Each member carries a TextID attribute that ties it to its display text.
        /// </summary>
        [TextID((Int32)TID.Connection_Modbus)]                  Modbus,
        [TextID((Int32)TID.Connection_TCP)]                     TCP
    }
    #endregion
}
