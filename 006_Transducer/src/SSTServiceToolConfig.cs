/*
 * Builds a user control that stacks editors for the service-tool connection (COM port, baud rate,
 * parity, stop bits and host address), seeding each from SSTSystem.TheSystem.Preferences. The
 * constructor stores the error collector, sensor proxy and configuration sensor it is given, then
 * builds the editors, so the public properties can read them right after construction. Those
 * properties return each editor's current selection or text at the moment they are read, not a
 * value captured at build time.
 */
using System;
using System.Windows.Forms;

using BasicControls;
using BasicData;
using BasicInterfaces;
using ErrorCollector;
using ModbusCommunication;

namespace Transducer
{
    class SSTServiceToolConfig : BCBasicUserControl
    {
        private SSTSensorProxy m_SensorProxy = null;
        private SSTConfigurationSensor m_ConfigurationSensor = null; 
        private IECCollector m_ErrorCollector =null;
        private BCEnumEditor m_ServiceToolBaudEditor;
        private BCEnumEditor m_ServiceToolParityEditor;
        private BCEnumEditor m_ServiceToolStopbitsEditor;
        private BCStringEditor m_HostAdressEditor;
        private BCStringEditor m_COMPortEditor;

        /// <summary>
        /// Each of these three enums starts with an Undefined member, which is passed below as the
        /// editor's starting value.
        /// </summary>
        private enum ST_Baudrate
        {
            [TextID((Int32)TID.ServiceTool_Baudrate_Undefined)] Baudrate_Undefined,
            [TextID((Int32)TID.ServiceTool_Baudrate_115200)] Baudrate_115200,
            [TextID((Int32)TID.ServiceTool_Baudrate_57600)] Baudrate_57600,
            [TextID((Int32)TID.ServiceTool_Baudrate_38400)] Baudrate_38400,
            [TextID((Int32)TID.ServiceTool_Baudrate_19200)] Baudrate_19200,
            [TextID((Int32)TID.ServiceTool_Baudrate_9600)] Baudrate_9600
        }

        private enum ST_Parity
        {
            [TextID((Int32)TID.ServiceTool_Parity_Undefined)] Parity_Undefined,
            [TextID((Int32)TID.ServiceTool_Parity_None)] Parity_None,
            [TextID((Int32)TID.ServiceTool_Parity_Odd)] Parity_Odd,
            [TextID((Int32)TID.ServiceTool_Parity_Even)] Parity_Even
            
        }

        private enum ST_Stopbits
        {
            [TextID((Int32)TID.ServiceTool_Stopbits_Undefined)] Stopbits_Undefined,
            [TextID((Int32)TID.ServiceTool_Stopbits_One)] Stopbits_One,
            [TextID((Int32)TID.ServiceTool_Stopbits_Two)] Stopbits_Two
        }

        /// <summary>
        /// Returns a raw list position, not an ST_Baudrate value. It is saved and restored as
        /// SelectedIndex, so it keeps its meaning only while the list the editor builds from the
        /// enum keeps its order.
        /// </summary>
        public int ServiceToolBaudIndex
        {
            get { return m_ServiceToolBaudEditor.ValueControl.SelectedIndex; }
        }

        public int ServiceToolParityIndex
        {
            get { return m_ServiceToolParityEditor.ValueControl.SelectedIndex; }
        }

        public int ServiceToolStopbitsIndex
        {
            get { return m_ServiceToolStopbitsEditor.ValueControl.SelectedIndex; }
        }

        public string ServiceToolHostAddress
        {
            get { return m_HostAdressEditor.Value; }
        }

        public string ServiceToolComPort
        {
            get { return m_COMPortEditor.Value; }
        }

        public SSTServiceToolConfig(ErrorCollector.IECCollector ErrorCollector, SSTSensorProxy SensorProxy, SSTConfigurationSensor ConfigurationSensor)
        {

            m_ErrorCollector = ErrorCollector;
            m_SensorProxy = SensorProxy;
            m_ConfigurationSensor = ConfigurationSensor;
            InitServiceToolConfig();
        }

        private void InitServiceToolConfig()
        {
            // Row counter: each editor is placed at BCConstants.GetLocation(0, y), and y is raised
            // after it, giving one row per editor in the order they are added.
            Int32 y = 0;
            m_COMPortEditor = new BCStringEditor(SSTUserTextManager.UserText, (Int32)TID.ServiceTool_Config_COM_Port, SSTSystem.TheSystem.Preferences.COMPort);
            m_COMPortEditor.Location = BCConstants.GetLocation(0, y);
            this.Controls.Add(m_COMPortEditor);
            y++;

            m_ServiceToolBaudEditor = new BCEnumEditor(SSTUserTextManager.UserText, (Int32)TID.ServiceTool_Config_Baud,
                typeof(ST_Baudrate), ST_Baudrate.Baudrate_Undefined);
            m_ServiceToolBaudEditor.Location = BCConstants.GetLocation(0, y);
            // Set after construction, so the saved preference index replaces the Undefined
            // starting selection.
            m_ServiceToolBaudEditor.ValueControl.SelectedIndex = SSTSystem.TheSystem.Preferences.ServiceToolBaudIndex;
            this.Controls.Add(m_ServiceToolBaudEditor);
            y++;

            m_ServiceToolParityEditor = new BCEnumEditor(SSTUserTextManager.UserText, (Int32)TID.ServiceTool_Config_Parity,
                typeof(ST_Parity), ST_Parity.Parity_Undefined);
            m_ServiceToolParityEditor.Location = BCConstants.GetLocation(0, y);
            m_ServiceToolParityEditor.ValueControl.SelectedIndex = SSTSystem.TheSystem.Preferences.ServiceToolParityIndex;
            this.Controls.Add(m_ServiceToolParityEditor);
            y++;

            m_ServiceToolStopbitsEditor = new BCEnumEditor(SSTUserTextManager.UserText, (Int32)TID.ServiceTool_Config_Stopbits,
                typeof(ST_Stopbits), ST_Stopbits.Stopbits_Undefined);
            m_ServiceToolStopbitsEditor.Location = BCConstants.GetLocation(0, y);

            m_ServiceToolStopbitsEditor.ValueControl.SelectedIndex = SSTSystem.TheSystem.Preferences.ServiceToolStopbitsIndex;
            this.Controls.Add(m_ServiceToolStopbitsEditor);
            y++;

            // Built even when it is not shown, so ServiceToolHostAddress can be read in either
            // case.
            m_HostAdressEditor = new BCStringEditor(SSTUserTextManager.UserText, (Int32)TID.ServiceTool_Config_Host, SSTSystem.TheSystem.Preferences.HostAddress);
            m_HostAdressEditor.Location = BCConstants.GetLocation(0, y);
            // The host row is added only when the configuration reports a serial COM server. It is
            // the last row, so y is not raised after it.
            if(SSTSystem.TheSystem.Configuration.SerialComServer)
                this.Controls.Add(m_HostAdressEditor);
        }
    }
}
