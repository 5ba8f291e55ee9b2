using System.Windows.Forms;

using ErrorCollector;

using BasicControls;
using BasicData;

namespace Transducer
{
	/// <summary>
	/// Summary description for SSTSystemPage.
	/// </summary>
	public class SSTSystemPage : SSTObjectPage
	{
		// The sensor proxy
		private SSTSensorProxy				m_SensorProxy=null;

		// The list of known sensorvalues
		private SSTSensorListControl		m_Sensors=null;
		// the command structure
		private SSTSensorCommandControl		m_Command=null;

		/// <summary>
		/// Init the Control
		/// </summary>
		public SSTSystemPage(IECCollector ErrorCollector,SSTSensorProxy SensorProxy) : base(ErrorCollector)
		{
			// Setup the user text
			this.SetUserTextID(Transducer.SSTUserTextManager.UserText,(int)Transducer.SSTUserTextManager.ID.MEASURINGSYSTEM);
			// This repeats what the base constructor already set.
			m_ErrorCollector=ErrorCollector;
			m_SensorProxy=SensorProxy;
			// create the controls
			m_Sensors=new SSTSensorListControl(m_ErrorCollector);
			// Both controls must exist before InitControls adds them and before they are handed to
			// the proxy.
			m_Command=new SSTSensorCommandControl(m_ErrorCollector,SensorProxy);

			// Do the initialize
			InitControls();

			// give the controls to the proxy
			m_SensorProxy.SetControls(m_Command,m_Sensors);

			// attach the commandhandler
			m_Command.ConnectToCentralUnit+=new Transducer.SSTSensorCommandControl.ConnectHandler(m_SensorProxy.ConnectToCentralUnit);
			// The command control never calls the proxy directly; it raises these events, which
			// are routed to the proxy here.
			m_Command.DisconnectFromCentralUnit+=new Transducer.SSTSensorCommandControl.ConnectHandler(m_SensorProxy.DisconnectFromCentralUnit);
			m_Command.ResetScanConfiguration+=new Transducer.SSTSensorCommandControl.ScanHandler(m_SensorProxy.ResetConfiguration);
		}

		/// <summary>
		/// Inits the control
		/// </summary>
		private void InitControls()
		{
			// the sensors
			m_Sensors.Dock=System.Windows.Forms.DockStyle.Fill;
			// The fill-docked list is added before the command control. In WinForms the control
			// added last docks first, so the command control gets its own space and the list fills
			// the rest.
			this.Controls.Add(m_Sensors);
			// the sensor command
			this.Controls.Add(m_Command);
		}

		/// <summary>
		/// Cleanup for system end
		/// </summary>
		public override void Cleanup()
		{
			base.Cleanup();
			// The proxy is shared with the configuration page, but only this page cleans it up.
			m_SensorProxy.Cleanup();
		}
	}
}
