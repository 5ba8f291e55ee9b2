using System;

using ModbusCommunication;

using BasicControls;

namespace Transducer
{
   internal partial class SSTConfigurationCentralUnitDetail
   {
      private void m_ReadSerialConfigButton_Click(Object sender, System.EventArgs e)
      {
         using(new BCBusyBee())
         {
            MCModbusServiceMessageMeterIdentification.T_Baudrate Baud;
            MCModbusServiceMessageMeterIdentification.T_Parity   ParityType;
            MCModbusServiceMessageMeterIdentification.T_Stopbits Stopbits;
            // The device's enums and the editors' enums share their numeric values, as in the
            // write handler.
            if (m_SensorProxy.GetSerialConfig(out Baud, out ParityType, out Stopbits))
            {
               m_SerialBaudEditor.Value     = (T_Baudrate)Baud;
               m_SerialParityEditor.Value   = (T_Parity)ParityType;
               m_SerialStopbitsEditor.Value = (T_Stopbits)Stopbits;
            }
         } // using
      } // m_ReadSerialConfigButton_Click
   } // Class SSTConfigurationCentralUnitDetail
} // namespace Transducer
